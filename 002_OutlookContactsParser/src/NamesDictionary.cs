/*
 * Decides whether a single word is a given name, a patronymic or an inflected form of a given word
 * by matching it against stems kept in static lists. The static constructor fills every list once
 * and then sorts it, and the lookups depend on that order because they use List.BinarySearch.
 * isName and isParentName take the exact hit or the nearest entry that sorts before the candidate,
 * and accept the word when it begins with that entry and the rest is one of the endings. isName
 * also retries with its search key cut by one and then two letters. isSameSubject gets the stem
 * from its caller and checks only the ending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace OutlookContactsParser
{
    /// <summary>
    /// Holds no instance state. Every member is static, so all callers in the process share the
    /// same lists, and the class is used through its type name. The runtime runs the static
    /// constructor once, before the first access to any field or method, so the lists are always
    /// filled and sorted by the time a method searches them.
    /// </summary>
    public sealed class NamesDictionary
    {
        /// <summary>
        /// Holds stems of given names, not full words. Many entries stop before their last letter
        /// so that an ending from WordsEndings can complete them: Алексе with й gives Алексей, and
        /// with я gives Алексея. The readonly modifier fixes only the list reference. Other code
        /// can still add or remove entries, and isName then needs the list sorted again with the
        /// default comparer, or its binary search can land on the wrong neighbour.
        /// </summary>
        public static readonly List<String> Names = new List<string>();
        /// <summary>
        /// Holds stems of patronymics, usually in pairs such as Иванович and Ивановн, where the
        /// second needs an ending: Ивановн with а gives Ивановна, and with ой gives Ивановной.
        /// isParentName searches this list with the default comparer, the same comparer Sort uses
        /// in the constructor. The search stays consistent only while both calls keep that
        /// comparer.
        /// </summary>
        public static readonly List<String> ParentNames = new List<string>();
        /// <summary>
        /// Holds job-title words in lower case, each stored whole rather than cut to a stem. The
        /// constructor fills and sorts the list, but no method in this class searches it. Passed as
        /// the second argument of isSameSubject, an entry such as инженер accepts инженера or
        /// инженером, because what follows the word must be one of WordsEndings.
        /// </summary>
        public static readonly List<String> Professions = new List<string>();
        /// <summary>
        /// Holds regular-expression patterns, not plain stems; \b marks a word boundary. The
        /// abbreviations carry \b on both sides, so they match only as whole words. The last three
        /// patterns have \b only in front, so they match any word that begins with them. No method
        /// here applies these patterns; the list is only filled and sorted.
        /// </summary>
        public static readonly List<String> CompanyPrefix = new List<string>();

        /// <summary>
        /// Holds the endings that may follow a stem, all in lower case and at most two letters
        /// long. It includes the empty ending, so a word that equals its stem passes, such as Иван
        /// against the entry Иван. The list is private. The three methods below search it only
        /// through BinarySearch with CurrentCultureIgnoreCase. The two-letter maximum matches the
        /// two extra tries isName makes with a shortened key.
        /// </summary>
        private static readonly List<string> WordsEndings = new List<string>();

        /// <summary>
        /// Runs once per process, before the first use of the class. Each list is filled first and
        /// sorted after its last Add, so the order of the Add calls in the source does not matter
        /// and a new entry can go anywhere in its block. If anything here threw, the runtime would
        /// wrap it in a TypeInitializationException, and every later use of the class would fail
        /// with that exception.
        /// </summary>
        static NamesDictionary()
        {
            // Given-name stems, listed alphabetically, though the Sort at the end of the block
            // sets the order anyway. An entry is either a full name such as Адам, whose other
            // forms add an ending (Адама, Адаму, Адамом), or a name cut before its last letter
            // such as Авде, which forms a name only with an ending: Авде with й gives Авдей, with
            // я Авдея, with ем Авдеем.
            Names.Add("Абрам");
            Names.Add("Аваз");
            Names.Add("Аввакум");
            Names.Add("Август");
            Names.Add("Августин");
            Names.Add("Авде");
            Names.Add("Авенир");
            Names.Add("Аверьян");
            Names.Add("Авксенти");
            Names.Add("Автандил");
            Names.Add("Агап");
            Names.Add("Агафон");
            Names.Add("Аге");
            Names.Add("Адам");
            Names.Add("Адильхан");
            Names.Add("Адис");
            Names.Add("Адольф");
            Names.Add("Адриан");
            Names.Add("Азад");
            Names.Add("Азамат");
            Names.Add("Азар");
            Names.Add("Азари");
            Names.Add("Азиз");
            Names.Add("Акаки");
            Names.Add("Аким");
            Names.Add("Алан");
            // Stored whole, so Александр passes with the empty ending, and Александра, Александру
            // and Александром pass with а, у and ом. The later copy of this stem in the second run
            // adds no new form.
            Names.Add("Александр");
            // Cut before the last letter, so an ending completes it: й gives Алексей, я Алексея, ю
            // Алексею, ем Алексеем, е Алексее. For Алексея, the nearest entry before it in sort
            // order is Алексе, so isName finds it on the first try.
            Names.Add("Алексе");
            Names.Add("Али");
            Names.Add("Алим");
            Names.Add("Алискер");
            Names.Add("Алихан");
            Names.Add("Алоис");
            Names.Add("Алфери");
            Names.Add("Альберт");
            Names.Add("Альбин");
            Names.Add("Альфред");
            Names.Add("Алянур");
            Names.Add("Амаде");
            Names.Add("Амадеус");
            Names.Add("Амаяк");
            Names.Add("Амвроси");
            Names.Add("Анастас");
            // Анатоли with й gives Анатолий, with я Анатолия, with ю Анатолию and with ем
            // Анатолием. Any remainder outside WordsEndings, such as ев in Анатолиев, makes every
            // try of isName fail for this stem.
            Names.Add("Анатоли");
            Names.Add("Анвар");
            Names.Add("Ангел");
            Names.Add("Андоим");
            Names.Add("Андре");
            Names.Add("Андрон");
            Names.Add("Андроп");
            Names.Add("Анже");
            Names.Add("Аникит");
            Names.Add("Анисим");
            Names.Add("Антип");
            Names.Add("Антон");
            Names.Add("Ануфри");
            Names.Add("Анфим");
            Names.Add("Аполлон");
            Names.Add("Арам");
            Names.Add("Ардалион");
            Names.Add("Ари");
            Names.Add("Аристарх");
            Names.Add("Аристон");
            Names.Add("Аркади");
            Names.Add("Арно");
            Names.Add("Арнольд");
            Names.Add("Арон");
            Names.Add("Арсен");
            Names.Add("Арслан");
            Names.Add("Арулан");
            Names.Add("Арь");
            Names.Add("Арье");
            Names.Add("Артамон");
            Names.Add("Артем");
            Names.Add("Артеми");
            Names.Add("Артур");
            Names.Add("Архип");
            Names.Add("Аршак");
            Names.Add("Аршиддин");
            Names.Add("Аскар");
            Names.Add("Аскольд");
            Names.Add("Атанас");
            Names.Add("Афанаси");
            Names.Add("Афиноген");
            Names.Add("Африкан");
            Names.Add("Ахмет");
            Names.Add("Ашот");
            Names.Add("Бадри");
            Names.Add("Базан");
            Names.Add("Байракдар");
            Names.Add("Бари");
            Names.Add("Барузд");
            Names.Add("Батыр");
            Names.Add("Бахрам");
            Names.Add("Бахыт");
            Names.Add("Бежен");
            Names.Add("Бек");
            Names.Add("Бенедикт");
            Names.Add("Берек");
            Names.Add("Бернар");
            Names.Add("Бертран");
            Names.Add("Богдан");
            Names.Add("Боголюб");
            Names.Add("Болеслав");
            Names.Add("Бонифаци");
            Names.Add("Боримир");
            Names.Add("Борис");
            Names.Add("Борислав");
            Names.Add("Боян");
            Names.Add("Брачислав");
            Names.Add("Бронислав");
            Names.Add("Бруно");
            Names.Add("Будимир");
            Names.Add("Булат");
            Names.Add("Вавил");
            Names.Add("Ваган");
            Names.Add("Вадим");
            Names.Add("Валентин");
            Names.Add("Валери");
            Names.Add("Валерьян");
            Names.Add("Вали");
            Names.Add("Вальтер");
            Names.Add("Варлаам");
            Names.Add("Варсонофи");
            Names.Add("Варфоломе");
            // Another stem that needs an ending: й gives Василий, я Василия, ю Василию, ем
            // Василием.
            Names.Add("Васили");
            Names.Add("Васим");
            Names.Add("Велизар");
            Names.Add("Велор");
            Names.Add("Венедикт");
            Names.Add("Вениамин");
            Names.Add("Викенти");
            Names.Add("Виктор");
            Names.Add("Вилен");
            Names.Add("Вилли");
            Names.Add("Вильгельм");
            Names.Add("Вильям");
            Names.Add("Винсент");
            Names.Add("Виргили");
            Names.Add("Виссарион");
            Names.Add("Вит");
            Names.Add("Витали");
            Names.Add("Витаутас");
            Names.Add("Витольд");
            Names.Add("Владимир");
            Names.Add("Владислав");
            Names.Add("Владлен");
            Names.Add("Влас");
            Names.Add("Воислав");
            Names.Add("Володар");
            Names.Add("Вольг");
            Names.Add("Вольдемар");
            Names.Add("Всеволод");
            Names.Add("Всеслав");
            Names.Add("Вышеслав");
            Names.Add("Вячеслав");
            Names.Add("Габриел");
            Names.Add("Гавриил");
            Names.Add("Галактион");
            Names.Add("Галим");
            Names.Add("Гарри");
            Names.Add("Гастон");
            Names.Add("Гафур");
            Names.Add("Гаян");
            Names.Add("Гаяс");
            Names.Add("Гедеон");
            Names.Add("Гейдар");
            Names.Add("Гели");
            Names.Add("Геннади");
            Names.Add("Генрих");
            Names.Add("Георги");
            Names.Add("Геракл");
            Names.Add("Геральд");
            Names.Add("Герасим");
            Names.Add("Герман");
            Names.Add("Гермоген");
            Names.Add("Геронти");
            Names.Add("Глеб");
            Names.Add("Годфрид");
            Names.Add("Горде");
            Names.Add("Гордон");
            Names.Add("Горислав");
            Names.Add("Гостомысл");
            Names.Add("Градимир");
            Names.Add("Грегор");
            Names.Add("Григори");
            Names.Add("Гури");
            Names.Add("Гуруглы");
            Names.Add("Густав");
            Names.Add("Давид");
            Names.Add("Давлат");
            Names.Add("Дамир");
            Names.Add("Даниил");
            Names.Add("Даси");
            Names.Add("Дементи");
            Names.Add("Демид");
            Names.Add("Демьян");
            Names.Add("Денис");
            Names.Add("Джабир");
            Names.Add("Джамал");
            Names.Add("Джамил");
            Names.Add("Джамшид");
            Names.Add("Джанузак");
            Names.Add("Джафар");
            Names.Add("Джованни");
            Names.Add("Джордан");
            Names.Add("Диас");
            Names.Add("Див");
            Names.Add("Дид");
            Names.Add("Дильмурат");
            Names.Add("Динаси");
            Names.Add("Дитмар");
            // Дмитри with й gives Дмитрий, with я Дмитрия, with ю Дмитрию and with ем Дмитрием.
            Names.Add("Дмитри");
            Names.Add("Доброслав");
            Names.Add("Добрын");
            Names.Add("Дональд");
            Names.Add("Донат");
            Names.Add("Донатос");
            Names.Add("Дормидонт");
            Names.Add("Дорофе");
            Names.Add("Драгомил");
            Names.Add("Драгомир");
            Names.Add("Дружин");
            // The same stem appears again in the second run. With й it gives Евгений and with я
            // Евгения, so the one string already covers both forms and the second copy changes no
            // result.
            Names.Add("Евгени");
            Names.Add("Евграф");
            Names.Add("Евдоким");
            Names.Add("Евлампи");
            Names.Add("Евсе");
            Names.Add("Евстафи");
            Names.Add("Евстигне");
            Names.Add("Евстрат");
            Names.Add("Егор");
            Names.Add("Елдос");
            Names.Add("Елизар");
            Names.Add("Елисе");
            Names.Add("Емельян");
            Names.Add("Епифан");
            Names.Add("Ералы");
            Names.Add("Ереме");
            Names.Add("Ермак");
            Names.Add("Ермил");
            Names.Add("Ермола");
            Names.Add("Ерофе");
            Names.Add("Ефим");
            Names.Add("Ефрем");
            Names.Add("Жан");
            Names.Add("Жантуар");
            Names.Add("Ждан");
            Names.Add("Жерар");
            Names.Add("Жорж");
            Names.Add("Загид");
            Names.Add("Задмард");
            Names.Add("Зайнал");
            Names.Add("Закир");
            Names.Add("Замир");
            Names.Add("Зафар");
            Names.Add("Захар");
            Names.Add("Захари");
            Names.Add("Звяг");
            Names.Add("Зенон");
            Names.Add("Зигмунд");
            Names.Add("Зинови");
            Names.Add("Зосим");
            Names.Add("Иакинф");
            Names.Add("Ибрагим");
            // Stored whole: Ивана, Ивану, Иваном and Иване add а, у, ом and е. The stem Иванн from
            // the second run sorts between Иван and Иваном. For Иваном, isName therefore reaches
            // this entry only on its third try, when the search key has been cut back to Иван.
            Names.Add("Иван");
            Names.Add("Иво");
            Names.Add("Игнат");
            // Игор forms a name only with an ending: ь gives Игорь, я Игоря, ю Игорю, ем Игорем, е
            // Игоре.
            Names.Add("Игор");
            Names.Add("Иероним");
            Names.Add("Измаил");
            Names.Add("Израил");
            Names.Add("Изяслав");
            Names.Add("Илари");
            Names.Add("Илиан");
            Names.Add("Илларион");
            Names.Add("Ильгам");
            // A three-letter stem: я gives Илья, ю Илью, е Илье. For Илья, the entry just before
            // it in sort order is Ильгам, so the first try fails its prefix test. The second try
            // searches Иль, hits this entry exactly, and the remainder я is an ending.
            Names.Add("Иль");
            Names.Add("Ильяр");
            Names.Add("Иннокенти");
            Names.Add("Ион");
            Names.Add("Ионос");
            Names.Add("Иосиф");
            Names.Add("Ипат");
            Names.Add("Ипполит");
            Names.Add("Иракли");
            Names.Add("Иржи");
            Names.Add("Ирмен");
            Names.Add("Ис");
            Names.Add("Исаак");
            Names.Add("Иса");
            Names.Add("Исидор");
            Names.Add("Искандер");
            Names.Add("Иувенали");
            Names.Add("Кадри");
            Names.Add("Казимир");
            Names.Add("Каллистрат");
            Names.Add("Камилл");
            Names.Add("Камил");
            Names.Add("Капитон");
            Names.Add("Карен");
            Names.Add("Карл");
            Names.Add("Карло");
            Names.Add("Карп");
            Names.Add("Касим");
            Names.Add("Касьян");
            Names.Add("Ким");
            Names.Add("Киприан");
            Names.Add("Кирилл");
            Names.Add("Кирьян");
            Names.Add("Клавди");
            Names.Add("Клемент");
            Names.Add("Клим");
            Names.Add("Клод");
            Names.Add("Кондрат");
            Names.Add("Конкорди");
            Names.Add("Конон");
            Names.Add("Конрад");
            Names.Add("Константин");
            Names.Add("Корне");
            Names.Add("Корнели");
            Names.Add("Кристиан");
            Names.Add("Кристоф");
            Names.Add("Кронид");
            Names.Add("Ксанф");
            Names.Add("Ксенофонт");
            // Кузьм with а gives Кузьма, with у Кузьму, with ой Кузьмой, with е Кузьме, and with ы
            // Кузьмы.
            Names.Add("Кузьм");
            Names.Add("Кустоди");
            Names.Add("Лабут");
            Names.Add("Лавр");
            Names.Add("Лавренти");
            Names.Add("Ладимир");
            Names.Add("Лазар");
            Names.Add("Лев");
            Names.Add("Леван");
            Names.Add("Лел");
            Names.Add("Ленар");
            Names.Add("Леон");
            Names.Add("Леонард");
            Names.Add("Леонид");
            Names.Add("Леонти");
            Names.Add("Леопольд");
            Names.Add("Леч");
            Names.Add("Любомир");
            Names.Add("Людвиг");
            Names.Add("Лук");
            Names.Add("Лукьян");
            Names.Add("Люсьен");
            Names.Add("Маврики");
            Names.Add("Мадияр");
            Names.Add("Мадлен");
            Names.Add("Ма");
            Names.Add("Макар");
            Names.Add("Максим");
            Names.Add("Максимилиан");
            Names.Add("Малик");
            Names.Add("Мамед");
            Names.Add("Манил");
            Names.Add("Мансур");
            Names.Add("Мануил");
            Names.Add("Марат");
            Names.Add("Мариан");
            Names.Add("Мариус");
            Names.Add("Марк");
            Names.Add("Маркелл");
            Names.Add("Марсел");
            Names.Add("Мартин");
            Names.Add("Мартьян");
            Names.Add("Маскут");
            Names.Add("Матве");
            Names.Add("Махмуд");
            Names.Add("Медард");
            Names.Add("Меленти");
            Names.Add("Мелитон");
            Names.Add("Мераб");
            Names.Add("Меркури");
            Names.Add("Мефоди");
            Names.Add("Мечеслав");
            Names.Add("Милан");
            Names.Add("Мирз");
            Names.Add("Мирон");
            Names.Add("Мирослав");
            Names.Add("Мисаил");
            Names.Add("Митрофан");
            Names.Add("Михаил");
            Names.Add("Михе");
            Names.Add("Мичлов");
            Names.Add("Модест");
            Names.Add("Моисе");
            Names.Add("Мстислав");
            Names.Add("Мурат");
            Names.Add("Муслим");
            Names.Add("Мустаф");
            Names.Add("Мухтар");
            Names.Add("Назар");
            Names.Add("Назари");
            Names.Add("Назым");
            Names.Add("Наил");
            Names.Add("Нарцисс");
            Names.Add("Натан");
            Names.Add("Наум");
            Names.Add("Нестор");
            Names.Add("Никандр");
            Names.Add("Никанор");
            Names.Add("Никит");
            Names.Add("Никифор");
            Names.Add("Никодим");
            // Никола passes on its own through the empty ending. With й it gives Николай, with я
            // Николая, with ю Николаю, and with ем Николаем.
            Names.Add("Никола");
            Names.Add("Никон");
            Names.Add("Нил");
            Names.Add("Нисон");
            Names.Add("Нифонт");
            Names.Add("Норберт");
            Names.Add("Норман");
            Names.Add("Овиди");
            Names.Add("Одинец");
            Names.Add("Олан");
            Names.Add("Олаф");
            Names.Add("Олег");
            Names.Add("Олес");
            Names.Add("Олимпи");
            Names.Add("Онисим");
            Names.Add("Орест");
            Names.Add("Осип");
            Names.Add("Оскар");
            Names.Add("Остап");
            Names.Add("Остромир");
            Names.Add("Павел");
            Names.Add("Памфил");
            Names.Add("Панкрат");
            Names.Add("Пантеле");
            Names.Add("Парамон");
            Names.Add("Парух");
            Names.Add("Парфен");
            Names.Add("Патрик");
            Names.Add("Патрике");
            Names.Add("Пахом");
            // Stored with е. isName turns lower-case ё into е before searching, so Пётр is
            // searched as Петр and matches here exactly. Петра and Петру add а and у to the same
            // entry.
            Names.Add("Петр");
            Names.Add("Пимен");
            Names.Add("Платон");
            Names.Add("Поликарп");
            Names.Add("Помпе");
            Names.Add("Порфири");
            Names.Add("Потап");
            Names.Add("Пров");
            Names.Add("Прокл");
            Names.Add("Прокофи");
            Names.Add("Протас");
            Names.Add("Прохор");
            Names.Add("Равил");
            Names.Add("Ради");
            Names.Add("Радислав");
            Names.Add("Радомир");
            Names.Add("Раис");
            Names.Add("Райнгольд");
            Names.Add("Ратибор");
            Names.Add("Ратмир");
            Names.Add("Рауф");
            Names.Add("Рафаил");
            Names.Add("Рафик");
            Names.Add("Рахман");
            Names.Add("Рашид");
            Names.Add("Реймонд");
            Names.Add("Рейнольд");
            Names.Add("Рем");
            Names.Add("Ринат");
            Names.Add("Рифат");
            Names.Add("Рихард");
            Names.Add("Ричард");
            Names.Add("Роберт");
            Names.Add("Родион");
            Names.Add("Ролан");
            Names.Add("Роман");
            Names.Add("Рональд");
            Names.Add("Ростислав");
            Names.Add("Рубен");
            Names.Add("Рудольф");
            Names.Add("Руслан");
            Names.Add("Рустам");
            Names.Add("Рюрик");
            Names.Add("Сабир");
            Names.Add("Савв");
            Names.Add("Савели");
            Names.Add("Салман");
            Names.Add("Самсон");
            Names.Add("Самуил");
            Names.Add("Сармат");
            Names.Add("Сархат");
            Names.Add("Саттар");
            Names.Add("Святополк");
            Names.Add("Святослав");
            Names.Add("Севастьян");
            Names.Add("Северин");
            Names.Add("Северьян");
            // Семён, Семёна and Семёном become Семен, Семена and Семеном before the search, so
            // this е-spelt stem serves both spellings.
            Names.Add("Семен");
            Names.Add("Серапион");
            Names.Add("Серафим");
            // Серге with й gives Сергей, with я Сергея, with ю Сергею, with ем Сергеем, and with е
            // Сергее.
            Names.Add("Серге");
            Names.Add("Сил");
            Names.Add("Сильвестр");
            Names.Add("Сократ");
            Names.Add("Соломон");
            Names.Add("Софрон");
            Names.Add("Спартак");
            Names.Add("Спиридон");
            Names.Add("Стакрат");
            Names.Add("Станимир");
            Names.Add("Станислав");
            Names.Add("Степан");
            Names.Add("Стивен");
            Names.Add("Стоян");
            Names.Add("Султан");
            Names.Add("Сухраб");
            Names.Add("Таврион");
            Names.Add("Таис");
            Names.Add("Талик");
            Names.Add("Тамаз");
            Names.Add("Танир");
            Names.Add("Тарас");
            Names.Add("Тариэл");
            Names.Add("Твердислав");
            Names.Add("Тельман");
            Names.Add("Теодор");
            Names.Add("Теренти");
            Names.Add("Тибор");
            Names.Add("Тигран");
            Names.Add("Тигри");
            Names.Add("Тимон");
            Names.Add("Тимофе");
            Names.Add("Тимур");
            Names.Add("Тит");
            Names.Add("Тихон");
            Names.Add("Томас");
            Names.Add("Трифон");
            Names.Add("Трофим");
            Names.Add("Ульманас");
            Names.Add("Ульрих");
            Names.Add("Ульян");
            Names.Add("Урман");
            Names.Add("Устин");
            Names.Add("Фадде");
            Names.Add("Фаиз");
            Names.Add("Фалале");
            Names.Add("Фарид");
            Names.Add("Фархад");
            Names.Add("Федор");
            Names.Add("Федот");
            Names.Add("Феликс");
            Names.Add("Фелициан");
            Names.Add("Феодоси");
            Names.Add("Феоктист");
            Names.Add("Феофан");
            Names.Add("Феофил");
            Names.Add("Ферапонт");
            Names.Add("Фердинанд");
            Names.Add("Фидел");
            Names.Add("Филарет");
            Names.Add("Филимон");
            Names.Add("Филипп");
            Names.Add("Фирс");
            Names.Add("Флор");
            Names.Add("Флоренти");
            Names.Add("Фом");
            Names.Add("Фортунат");
            Names.Add("Фоти");
            Names.Add("Франц");
            Names.Add("Фридрих");
            Names.Add("Фуад");
            Names.Add("Хаким");
            Names.Add("Халид");
            Names.Add("Халик");
            Names.Add("Хамид");
            Names.Add("Харве");
            Names.Add("Харитон");
            Names.Add("Харольд");
            Names.Add("Христиан");
            Names.Add("Христос");
            Names.Add("Христофор");
            Names.Add("Худаяр");
            Names.Add("Цезар");
            Names.Add("Чеслав");
            Names.Add("Шами");
            Names.Add("Шамил");
            Names.Add("Шакур");
            Names.Add("Эдвард");
            Names.Add("Эдгар");
            Names.Add("Эдмунд");
            Names.Add("Эдуард");
            Names.Add("Эльдар");
            Names.Add("Эмил");
            Names.Add("Эммануил");
            Names.Add("Эразм");
            Names.Add("Эраст");
            Names.Add("Эрик");
            Names.Add("Эрнест");
            Names.Add("Юджин");
            Names.Add("Юлиан");
            Names.Add("Юли");
            Names.Add("Юль");
            Names.Add("Юри");
            Names.Add("Юрь");
            Names.Add("Юхим");
            Names.Add("Язид");
            Names.Add("Яким");
            Names.Add("Яков");
            Names.Add("Ян");
            Names.Add("Янис");
            Names.Add("Януари");
            Names.Add("Яромир");
            Names.Add("Ярополк");
            Names.Add("Ярослав");
            Names.Add("Ясон");

            // Starts a second run of stems, mostly women's names such as Анн, Екатерин and
            // Светлан, added to the same list. Some stems appear in both runs, such as Август,
            // Адриан and Азиз. After Sort the copies sit side by side. BinarySearch may return
            // either copy, and both hold the same string, so the result is the same.
            Names.Add("Август");
            Names.Add("Аврор");
            Names.Add("Агат");
            Names.Add("Агнесс");
            Names.Add("Агни");
            Names.Add("Агриппин");
            Names.Add("Ад");
            Names.Add("Адели");
            Names.Add("Адил");
            Names.Add("Адин");
            Names.Add("Адина");
            Names.Add("Адриан");
            Names.Add("Аз");
            Names.Add("Азиз");
            Names.Add("Аид");
            Names.Add("Айжан");
            Names.Add("Айт");
            Names.Add("Акгюл");
            Names.Add("Акулин");
            Names.Add("Алан");
            Names.Add("Алевтин");
            Names.Add("Александр");
            Names.Add("Алешан");
            Names.Add("Ален");
            Names.Add("Алико");
            Names.Add("Алин");
            Names.Add("Алис");
            Names.Add("Алл");
            Names.Add("Алсу");
            Names.Add("Альберт");
            Names.Add("Альбин");
            Names.Add("Альжбет");
            Names.Add("Альфре");
            Names.Add("Альфред");
            Names.Add("Амели");
            Names.Add("Амин");
            Names.Add("Анабел");
            // Анастаси with я gives Анастасия, with и Анастасии, with ю Анастасию, and with ей
            // Анастасией.
            Names.Add("Анастаси");
            Names.Add("Ангелин");
            Names.Add("Анжел");
            Names.Add("Анись");
            Names.Add("Анит");
            // Анн forms a name only with an ending: а gives Анна, у Анну, ой Анной, е Анне, ы
            // Анны. For Анну, the entry just before it in sort order is Анн itself, so isName
            // succeeds on the first try.
            Names.Add("Анн");
            Names.Add("Антонин");
            Names.Add("Ануш");
            Names.Add("Анфис");
            Names.Add("Анэл");
            Names.Add("Аполлинари");
            Names.Add("Апфи");
            Names.Add("Арабелл");
            Names.Add("Арзыгул");
            Names.Add("Ариадн");
            Names.Add("Арин");
            Names.Add("Арлет");
            Names.Add("Архели");
            Names.Add("Аси");
            Names.Add("Астр");
            Names.Add("Ас");
            Names.Add("Аурели");
            Names.Add("Афанаси");
            Names.Add("Афин");
            Names.Add("Аягул");
            Names.Add("Бабетт");
            Names.Add("Багдагул");
            Names.Add("Барбар");
            Names.Add("Баянсулу");
            Names.Add("Беат");
            Names.Add("Беатрис");
            Names.Add("Белл");
            Names.Add("Бенедикт");
            Names.Add("Береслав");
            Names.Add("Бернадетт");
            Names.Add("Берт");
            Names.Add("Бибиан");
            Names.Add("Биргит");
            Names.Add("Бирут");
            Names.Add("Бланк");
            Names.Add("Богдан");
            Names.Add("Божен");
            Names.Add("Борислав");
            Names.Add("Ботогоз");
            Names.Add("Бригитт");
            Names.Add("Бронислав");
            Names.Add("Брун");
            Names.Add("Валентин");
            Names.Add("Валери");
            Names.Add("Валид");
            Names.Add("Вали");
            Names.Add("Ванд");
            Names.Add("Варвар");
            Names.Add("Вар");
            Names.Add("Васил");
            Names.Add("Василис");
            Names.Add("Васс");
            Names.Add("Веджих");
            Names.Add("Венер");
            Names.Add("Вер");
            Names.Add("Вероник");
            Names.Add("Веселин");
            Names.Add("Вест");
            Names.Add("Вет");
            Names.Add("Вивиан");
            Names.Add("Вид");
            Names.Add("Виктори");
            Names.Add("Вилор");
            Names.Add("Вильгельмин");
            Names.Add("Виолетт");
            Names.Add("Виргини");
            Names.Add("Вирине");
            Names.Add("Виталин");
            Names.Add("Витали");
            Names.Add("Владислав");
            Names.Add("Владлен");
            Names.Add("Властилин");
            Names.Add("Габриэлл");
            Names.Add("Газам");
            Names.Add("Галим");
            Names.Add("Галин");
            Names.Add("Гаянэ");
            Names.Add("Гелен");
            Names.Add("Гелл");
            Names.Add("Геновеф");
            Names.Add("Генриетт");
            Names.Add("Георгин");
            Names.Add("Гер");
            Names.Add("Гертруд");
            Names.Add("Гизелл");
            Names.Add("Глафир");
            Names.Add("Гликери");
            Names.Add("Глори");
            Names.Add("Гольпир");
            Names.Add("Гортензи");
            Names.Add("Гражин");
            Names.Add("Грет");
            Names.Add("Гулар");
            Names.Add("Гули");
            Names.Add("Гульмир");
            Names.Add("Гульнар");
            Names.Add("Гульназ");
            Names.Add("Гульфиз");
            Names.Add("Гюзел");
            Names.Add("Дайн");
            Names.Add("Дали");
            Names.Add("Дамир");
            Names.Add("Дан");
            Names.Add("Даниэл");
            Names.Add("Данут");
            Names.Add("Дари");
            Names.Add("Дарин");
            Names.Add("Дариг");
            Names.Add("Дарь");
            Names.Add("Дастагул");
            Names.Add("Дафн");
            Names.Add("Дебор");
            Names.Add("Джан");
            Names.Add("Джамил");
            Names.Add("Джафар");
            Names.Add("Джемм");
            Names.Add("Джули");
            Names.Add("Джульетт");
            Names.Add("Диан");
            Names.Add("Дидили");
            Names.Add("Дильдар");
            Names.Add("Дильмир");
            Names.Add("Дил");
            Names.Add("Диляр");
            Names.Add("Дилярам");
            Names.Add("Дин");
            Names.Add("Динар");
            Names.Add("Диодор");
            Names.Add("Диониси");
            Names.Add("Дол");
            Names.Add("Доминик");
            Names.Add("Дор");
            Names.Add("Дороте");
            Names.Add("Ев");
            Names.Add("Евгени");
            Names.Add("Евдоки");
            Names.Add("Евлали");
            Names.Add("Евлампи");
            Names.Add("Евпракси");
            // Екатерин with а, у, ой, е or ы gives Екатерина, Екатерину, Екатериной, Екатерине and
            // Екатерины.
            Names.Add("Екатерин");
            Names.Add("Елен");
            Names.Add("Елизавет");
            Names.Add("Есени");
            Names.Add("Ефими");
            Names.Add("Ефросини");
            Names.Add("Жанн");
            Names.Add("Жел");
            Names.Add("Жеральдин");
            Names.Add("Жозефин");
            Names.Add("Забав");
            Names.Add("Заир");
            Names.Add("Замир");
            Names.Add("Зар");
            Names.Add("Зарем");
            Names.Add("Зариф");
            Names.Add("Земфир");
            Names.Add("Зинаид");
            Names.Add("Зинат");
            Names.Add("Зит");
            Names.Add("Злат");
            Names.Add("Зо");
            Names.Add("Зульфи");
            Names.Add("Зухр");
            // Sorts directly after Иван. A form of Иван whose fifth letter sorts after н, such as
            // Иваном, therefore finds Иванн as its neighbour, and the prefix test fails. isName
            // then has to shorten its key until the key equals Иван.
            Names.Add("Иванн");
            Names.Add("Иветт");
            Names.Add("Ивон");
            Names.Add("Изабелл");
            Names.Add("Изольд");
            Names.Add("Илзе");
            Names.Add("Илон");
            Names.Add("Инар");
            Names.Add("Инг");
            Names.Add("Индир");
            Names.Add("Инесс");
            Names.Add("Инн");
            Names.Add("Иоанн");
            Names.Add("Иолант");
            Names.Add("Ирад");
            Names.Add("Ираид");
            Names.Add("Ирен");
            Names.Add("Ирин");
            Names.Add("Ирм");
            Names.Add("Исидор");
            Names.Add("Июли");
            Names.Add("Казимир");
            Names.Add("Калери");
            Names.Add("Каллиоп");
            Names.Add("Камил");
            Names.Add("Камилл");
            Names.Add("Капитолин");
            Names.Add("Карим");
            Names.Add("Карин");
            Names.Add("Каролин");
            Names.Add("Катарин");
            Names.Add("Кир");
            Names.Add("Кирилл");
            Names.Add("Клавди");
            Names.Add("Клар");
            Names.Add("Кларис");
            Names.Add("Клен");
            Names.Add("Клеопатр");
            Names.Add("Климентин");
            Names.Add("Клотильд");
            Names.Add("Констанци");
            Names.Add("Консуэлл");
            Names.Add("Кор");
            Names.Add("Кристин");
            Names.Add("Ксаверт");
            Names.Add("Ксени");
            Names.Add("Курала");
            Names.Add("Лад");
            Names.Add("Лайм");
            Names.Add("Лар");
            Names.Add("Ларис");
            Names.Add("Латафат");
            Names.Add("Лаур");
            Names.Add("Лейл");
            Names.Add("Леокади");
            Names.Add("Леонид");
            Names.Add("Леонтин");
            Names.Add("Лес");
            Names.Add("Летици");
            Names.Add("Лиан");
            Names.Add("Лиди");
            Names.Add("Лилиан");
            Names.Add("Лили");
            Names.Add("Лин");
            Names.Add("Линд");
            Names.Add("Ли");
            Names.Add("Лол");
            Names.Add("Лолит");
            Names.Add("Луиз");
            Names.Add("Лукреци");
            Names.Add("Любав");
            // Любов uses the soft-sign ending: ь gives Любовь, and и gives Любови.
            Names.Add("Любов");
            Names.Add("Любомил");
            Names.Add("Любомир");
            Names.Add("Людмил");
            Names.Add("Люсьен");
            Names.Add("Люци");
            Names.Add("Мавр");
            Names.Add("Магд");
            Names.Add("Магдален");
            Names.Add("Магур");
            Names.Add("Мадин");
            Names.Add("Мадлен");
            Names.Add("Майд");
            Names.Add("Май");
            Names.Add("Малик");
            Names.Add("Малуш");
            Names.Add("Мальвин");
            Names.Add("Манан");
            Names.Add("Мануэл");
            Names.Add("Маргарит");
            Names.Add("Марианн");
            Names.Add("Марин");
            Names.Add("Марионелл");
            Names.Add("Мариц");
            Names.Add("Мариэтт");
            Names.Add("Мари");
            Names.Add("Марлен");
            Names.Add("Марселин");
            Names.Add("Март");
            Names.Add("Марф");
            Names.Add("Марьям");
            Names.Add("Марьян");
            Names.Add("Матильд");
            Names.Add("Матрон");
            Names.Add("Меде");
            Names.Add("Медин");
            Names.Add("Мелани");
            Names.Add("Мелитин");
            Names.Add("Милад");
            Names.Add("Милан");
            Names.Add("Милен");
            Names.Add("Милиц");
            Names.Add("Милослав");
            Names.Add("Мирдз");
            Names.Add("Мирослав");
            Names.Add("Мирр");
            Names.Add("Михалин");
            Names.Add("Млад");
            Names.Add("Моник");
            Names.Add("Муз");
            Names.Add("Мэрилант");
            Names.Add("Надежд");
            Names.Add("Назир");
            Names.Add("Наил");
            Names.Add("Наин");
            Names.Add("Нан");
            // Наталь with я gives Наталья, with и Натальи, with ю Наталью, with ей Натальей, and
            // with е Наталье.
            Names.Add("Наталь");
            Names.Add("Нателл");
            Names.Add("Нелли");
            Names.Add("Неонил");
            Names.Add("Ник");
            Names.Add("Нил");
            Names.Add("Нимфодор");
            Names.Add("Нин");
            Names.Add("Нинел");
            Names.Add("Нонн");
            Names.Add("Нор");
            Names.Add("Норгул");
            Names.Add("Одетт");
            Names.Add("Оксан");
            Names.Add("Октави");
            Names.Add("Октябрин");
            Names.Add("Олес");
            Names.Add("Олимпи");
            Names.Add("Ольви");
            // Ольг with а gives Ольга, with и Ольги, with у Ольгу, with ой Ольгой, and with е
            // Ольге.
            Names.Add("Ольг");
            // Also serves forms of Павел. For Павла, the neighbour before it in sort order is
            // Павл, not Павел, because е sorts before л. The remainder а is an ending, so the word
            // passes on the first try.
            Names.Add("Павл");
            Names.Add("Памел");
            Names.Add("Патрици");
            Names.Add("Паул");
            Names.Add("Паулин");
            Names.Add("Пелаге");
            Names.Add("Полин");
            Names.Add("Прасковь");
            Names.Add("Рад");
            Names.Add("Радмил");
            Names.Add("Радосвет");
            Names.Add("Раис");
            Names.Add("Рахил");
            Names.Add("Рашам");
            Names.Add("Ревекк");
            Names.Add("Регин");
            Names.Add("Резет");
            Names.Add("Рем");
            Names.Add("Ренат");
            Names.Add("Римм");
            Names.Add("Роберт");
            Names.Add("Рогнед");
            Names.Add("Роз");
            Names.Add("Розамунд");
            Names.Add("Розибуви");
            Names.Add("Розмари");
            Names.Add("Роксан");
            Names.Add("Ростислав");
            Names.Add("Руд");
            Names.Add("Ружен");
            Names.Add("Рузан");
            Names.Add("Руми");
            Names.Add("Русан");
            Names.Add("Руслан");
            Names.Add("Руфин");
            Names.Add("Сабин");
            Names.Add("Саид");
            Names.Add("Саломе");
            Names.Add("Салтанат");
            Names.Add("Сани");
            Names.Add("Сант");
            Names.Add("Сарр");
            Names.Add("Сати");
            // Светлан with а, у, ой, е or ы gives Светлана, Светлану, Светланой, Светлане and
            // Светланы.
            Names.Add("Светлан");
            Names.Add("Северин");
            Names.Add("Селен");
            Names.Add("Серафим");
            Names.Add("Сильви");
            Names.Add("Сим");
            Names.Add("Симон");
            Names.Add("Сиотви");
            Names.Add("Снежан");
            Names.Add("Сози");
            // Софь with я gives Софья, with и Софьи, with ю Софью, with ей Софьей, and with е
            // Софье.
            Names.Add("Софь");
            Names.Add("Сталин");
            Names.Add("Станислав");
            Names.Add("Стелл");
            Names.Add("Стефани");
            Names.Add("Сусанн");
            Names.Add("Суфи");
            Names.Add("Таир");
            Names.Add("Таиси");
            Names.Add("Тал");
            Names.Add("Тамар");
            Names.Add("Татьян");
            Names.Add("Тахмин");
            Names.Add("Теодор");
            Names.Add("Терез");
            Names.Add("Томил");
            Names.Add("Трифен");
            Names.Add("Улдуз");
            Names.Add("Улит");
            Names.Add("Ульян");
            Names.Add("Устин");
            Names.Add("Фаиз");
            Names.Add("Фаин");
            Names.Add("Фанни");
            Names.Add("Фан");
            Names.Add("Фарид");
            Names.Add("Фатим");
            Names.Add("Фа");
            Names.Add("Фекл");
            Names.Add("Фелици");
            Names.Add("Феодор");
            Names.Add("Феруз");
            Names.Add("Филиппин");
            Names.Add("Флор");
            Names.Add("Флорентин");
            Names.Add("Франсуаз");
            Names.Add("Франческ");
            Names.Add("Фредерик");
            Names.Add("Фрид");
            Names.Add("Халим");
            Names.Add("Харит");
            Names.Add("Хильд");
            Names.Add("Хильдегард");
            Names.Add("Христин");
            Names.Add("Христ");
            Names.Add("Цветан");
            Names.Add("Цецили");
            Names.Add("Чеслав");
            Names.Add("Чулпан");
            Names.Add("Шангул");
            Names.Add("Шахмир");
            Names.Add("Ширин");
            Names.Add("Эвелин");
            Names.Add("Эдд");
            Names.Add("Эдит");
            Names.Add("Элахе");
            Names.Add("Элеонор");
            Names.Add("Элиан");
            Names.Add("Элиз");
            Names.Add("Элизабет");
            Names.Add("Элин");
            Names.Add("Элл");
            Names.Add("Эллад");
            Names.Add("Элоиз");
            Names.Add("Эльвир");
            Names.Add("Эльг");
            Names.Add("Эльз");
            Names.Add("Эльмир");
            Names.Add("Эмили");
            Names.Add("Эмм");
            Names.Add("Эрик");
            Names.Add("Эрнестин");
            Names.Add("Эсмеральд");
            Names.Add("Эстер");
            Names.Add("Юдит");
            Names.Add("Юзеф");
            Names.Add("Юлдуз");
            Names.Add("Юлиан");
            Names.Add("Юли");
            Names.Add("Юн");
            Names.Add("Юни");
            Names.Add("Юнон");
            Names.Add("Юстин");
            Names.Add("Юханн");
            Names.Add("Ядвиг");
            Names.Add("Ян");
            Names.Add("Янит");
            Names.Add("Янк");
            Names.Add("Янсылу");
            Names.Add("Ярослав");

            // Sorts with the default string comparer, which compares by the current culture.
            // BinarySearch in isName needs a sorted list and gives no meaningful index otherwise.
            // Every entry has a capital first letter and the rest in lower case, so the
            // case-insensitive comparer that isName searches with sees the same order.
            Names.Sort();


            // Patronymic stems. Most fathers' names give two entries. The first is the masculine
            // form, stored whole and accepted as is or with an ending: Абрамович, Абрамовича,
            // Абрамовичем. The second is a stem ending in н that needs а, у, ой or е: Абрамовна,
            // Абрамовну, Абрамовной, Абрамовне.
            ParentNames.Add("Абакумович");
            ParentNames.Add("Абакумовн");
            ParentNames.Add("Абрамович");
            ParentNames.Add("Абрамовн");
            ParentNames.Add("Абросимович");
            ParentNames.Add("Абросимовн");
            ParentNames.Add("Аввакумович");
            ParentNames.Add("Аввакумовн");
            ParentNames.Add("Августович");
            ParentNames.Add("Августовн");
            ParentNames.Add("Авдеевич");
            ParentNames.Add("Авдеевн");
            ParentNames.Add("Авдиевич");
            ParentNames.Add("Авдиевн");
            ParentNames.Add("Авенирович");
            ParentNames.Add("Авенировн");
            ParentNames.Add("Авериевич");
            ParentNames.Add("Авериевн");
            ParentNames.Add("Аверкиевич");
            ParentNames.Add("Аверкиевн");
            ParentNames.Add("Аверьянович");
            ParentNames.Add("Аверьяновн");
            ParentNames.Add("Авксентиевич");
            ParentNames.Add("Авксентиевн");
            ParentNames.Add("Авксентьевич");
            ParentNames.Add("Авксентьевн");
            ParentNames.Add("Аврамович");
            ParentNames.Add("Аврамовн");
            ParentNames.Add("Агапович");
            ParentNames.Add("Агаповн");
            ParentNames.Add("Агапиевич");
            ParentNames.Add("Агапиевн");
            ParentNames.Add("Агапьевич");
            ParentNames.Add("Агапьевн");
            ParentNames.Add("Агафонович");
            ParentNames.Add("Агафоновн");
            ParentNames.Add("Аггеевич");
            ParentNames.Add("Аггеевн");
            ParentNames.Add("Адамович");
            ParentNames.Add("Адамовн");
            ParentNames.Add("Адрианович");
            ParentNames.Add("Адриановн");
            ParentNames.Add("Азарович");
            ParentNames.Add("Азаровн");
            ParentNames.Add("Азариевич");
            ParentNames.Add("Азариевн");
            ParentNames.Add("Азарьевич");
            ParentNames.Add("Азарьевн");
            ParentNames.Add("Акимович");
            ParentNames.Add("Акимовн");
            ParentNames.Add("Акинфович");
            ParentNames.Add("Акинфовн");
            ParentNames.Add("Акинфиевич");
            ParentNames.Add("Акинфиевн");
            ParentNames.Add("Акинфьевич");
            ParentNames.Add("Акинфьевн");
            ParentNames.Add("Аксенович");
            ParentNames.Add("Аксеновн");
            ParentNames.Add("Аксентиевич");
            ParentNames.Add("Аксентиевн");
            ParentNames.Add("Аксентьевич");
            ParentNames.Add("Аксентьевн");
            ParentNames.Add("Александрович");
            ParentNames.Add("Александровн");
            // Алексеевич and the stem Алексеевн cover Алексеевича and Алексеевичу as well as
            // Алексеевна and Алексеевной. In sort order, every masculine form with an ending falls
            // between the two entries, because after the shared Алексеев the letter и sorts before
            // н.
            ParentNames.Add("Алексеевич");
            ParentNames.Add("Алексеевн");
            ParentNames.Add("Альбертович");
            ParentNames.Add("Альбертовн");
            ParentNames.Add("Альфредович");
            ParentNames.Add("Альфредовн");
            ParentNames.Add("Амвросиевич");
            ParentNames.Add("Амвросиевн");
            ParentNames.Add("Амвросьевич");
            ParentNames.Add("Амвросьевн");
            ParentNames.Add("Амосович");
            ParentNames.Add("Амосовн");
            ParentNames.Add("Ананиевич");
            ParentNames.Add("Ананиевн");
            ParentNames.Add("Ананьевич");
            ParentNames.Add("Ананьевн");
            ParentNames.Add("Анастасиевич");
            ParentNames.Add("Анастасиевн");
            ParentNames.Add("Анастасьевич");
            ParentNames.Add("Анастасьевн");
            ParentNames.Add("Анатолиевич");
            ParentNames.Add("Анатолиевн");
            ParentNames.Add("Анатольевич");
            ParentNames.Add("Анатольевн");
            ParentNames.Add("Андреевич");
            ParentNames.Add("Андреевн");
            ParentNames.Add("Андрианович");
            ParentNames.Add("Андриановн");
            ParentNames.Add("Андронович");
            ParentNames.Add("Андроновн");
            ParentNames.Add("Андрониевич");
            ParentNames.Add("Андрониевн");
            ParentNames.Add("Андроньевич");
            ParentNames.Add("Андроньевн");
            ParentNames.Add("Андроникович");
            ParentNames.Add("Андрониковн");
            ParentNames.Add("Аникеевич");
            ParentNames.Add("Аникеевн");
            ParentNames.Add("Аникиевич");
            ParentNames.Add("Аникиевн");
            ParentNames.Add("Анисиевич");
            ParentNames.Add("Анисиевн");
            ParentNames.Add("Анисьевич");
            ParentNames.Add("Анисьевн");
            ParentNames.Add("Анисимович");
            ParentNames.Add("Анисимовн");
            ParentNames.Add("Антипович");
            ParentNames.Add("Антиповн");
            ParentNames.Add("Антипиевич");
            ParentNames.Add("Антипиевн");
            ParentNames.Add("Антипьевич");
            ParentNames.Add("Антипьевн");
            ParentNames.Add("Антонович");
            ParentNames.Add("Антоновн");
            ParentNames.Add("Антонинович");
            ParentNames.Add("Антониновн");
            ParentNames.Add("Антропович");
            ParentNames.Add("Антроповн");
            ParentNames.Add("Антропиевич");
            ParentNames.Add("Антропиевн");
            ParentNames.Add("Антропьевич");
            ParentNames.Add("Антропьевн");
            ParentNames.Add("Ануфриевич");
            ParentNames.Add("Ануфриевн");
            ParentNames.Add("Аполлинариевич");
            ParentNames.Add("Аполлинариевн");
            ParentNames.Add("Аполлинарьевич");
            ParentNames.Add("Аполлинарьевн");
            ParentNames.Add("Аполлонович");
            ParentNames.Add("Аполлоновн");
            ParentNames.Add("Ардалионович");
            ParentNames.Add("Ардалионовн");
            ParentNames.Add("Ардальонович");
            ParentNames.Add("Ардальоновн");
            ParentNames.Add("Арефович");
            ParentNames.Add("Арефовн");
            ParentNames.Add("Арефиевич");
            ParentNames.Add("Арефиевн");
            ParentNames.Add("Арефьевич");
            ParentNames.Add("Арефьевн");
            ParentNames.Add("Аристархович");
            ParentNames.Add("Аристарховн");
            ParentNames.Add("Аркадиевич");
            ParentNames.Add("Аркадиевн");
            ParentNames.Add("Аркадьевич");
            ParentNames.Add("Аркадьевн");
            ParentNames.Add("Арнольдович");
            ParentNames.Add("Арнольдовн");
            ParentNames.Add("Аронович");
            ParentNames.Add("Ароновн");
            ParentNames.Add("Арсениевич");
            ParentNames.Add("Арсениевн");
            ParentNames.Add("Арсеньевич");
            ParentNames.Add("Арсеньевн");
            ParentNames.Add("Арсентиевич");
            ParentNames.Add("Арсентиевн");
            ParentNames.Add("Арсентьевич");
            ParentNames.Add("Арсентьевн");
            ParentNames.Add("Артамонович");
            ParentNames.Add("Артамоновн");
            ParentNames.Add("Артемович");
            ParentNames.Add("Артемовн");
            ParentNames.Add("Артемиевич");
            ParentNames.Add("Артемиевн");
            ParentNames.Add("Артемьевич");
            ParentNames.Add("Артемьевн");
            ParentNames.Add("Артурович");
            ParentNames.Add("Артуровн");
            ParentNames.Add("Архипович");
            ParentNames.Add("Архиповн");
            ParentNames.Add("Аскольдович");
            ParentNames.Add("Аскольдовн");
            ParentNames.Add("Афанасиевич");
            ParentNames.Add("Афанасиевн");
            ParentNames.Add("Афанасьевич");
            ParentNames.Add("Афанасьевн");
            ParentNames.Add("Афиногенович");
            ParentNames.Add("Афиногеновн");
            ParentNames.Add("Бенедиктович");
            ParentNames.Add("Бенедиктовн");
            ParentNames.Add("Богданович");
            ParentNames.Add("Богдановн");
            ParentNames.Add("Болеславович");
            ParentNames.Add("Болеславовн");
            // Besides Болеславович, the list holds the shorter Болеславич and the stem Болеславн,
            // so both spellings of the patronymic are accepted. Болеславна sorts right after
            // Болеславн, and Болеславича sorts right after Болеславич.
            ParentNames.Add("Болеславич");
            ParentNames.Add("Болеславн");
            ParentNames.Add("Бонифатович");
            ParentNames.Add("Бонифатовн");
            ParentNames.Add("Бонифатиевич");
            ParentNames.Add("Бонифатиевн");
            ParentNames.Add("Бонифатьевич");
            ParentNames.Add("Бонифатьевн");
            ParentNames.Add("Борисович");
            ParentNames.Add("Борисовн");
            // A short form with its own feminine stem ending in ичн: Вавиличн with а gives
            // Вавилична. Вавилична sorts between Вавиличн and Вавилович, so Вавиличн is the
            // neighbour isParentName finds.
            ParentNames.Add("Вавилич");
            ParentNames.Add("Вавиличн");
            ParentNames.Add("Вавилович");
            ParentNames.Add("Вавиловн");
            ParentNames.Add("Вадимович");
            ParentNames.Add("Вадимовн");
            ParentNames.Add("Валентинович");
            ParentNames.Add("Валентиновн");
            ParentNames.Add("Валерианович");
            ParentNames.Add("Валериановн");
            ParentNames.Add("Валерьянович");
            ParentNames.Add("Валерьяновн");
            ParentNames.Add("Валериевич");
            ParentNames.Add("Валериевн");
            ParentNames.Add("Валерьевич");
            ParentNames.Add("Валерьевн");
            ParentNames.Add("Варламович");
            ParentNames.Add("Варламовн");
            ParentNames.Add("Варламиевич");
            ParentNames.Add("Варламиевн");
            ParentNames.Add("Варламьевич");
            ParentNames.Add("Варламьевн");
            ParentNames.Add("Варсонофович");
            ParentNames.Add("Варсонофовн");
            ParentNames.Add("Варсонофиевич");
            ParentNames.Add("Варсонофиевн");
            ParentNames.Add("Варсонофьевич");
            ParentNames.Add("Варсонофьевн");
            ParentNames.Add("Варфоломеевич");
            ParentNames.Add("Варфоломеевн");
            // Only the ь-spelt forms are listed for this name, so Васильевич, Васильевича and
            // Васильевна pass, through this entry and the stem Васильевн.
            ParentNames.Add("Васильевич");
            ParentNames.Add("Васильевн");
            ParentNames.Add("Велимирович");
            ParentNames.Add("Велимировн");
            ParentNames.Add("Венедиктович");
            ParentNames.Add("Венедиктовн");
            ParentNames.Add("Вениаминович");
            ParentNames.Add("Вениаминовн");
            ParentNames.Add("Веньяминович");
            ParentNames.Add("Веньяминовн");
            ParentNames.Add("Венцеславович");
            ParentNames.Add("Венцеславовн");
            ParentNames.Add("Венцеславич");
            ParentNames.Add("Венцеславн");
            ParentNames.Add("Викентиевич");
            ParentNames.Add("Викентиевн");
            ParentNames.Add("Викентьевич");
            ParentNames.Add("Викентьевн");
            ParentNames.Add("Викторович");
            ParentNames.Add("Викторовн");
            ParentNames.Add("Викториевич");
            ParentNames.Add("Викториевн");
            ParentNames.Add("Викторинович");
            ParentNames.Add("Викториновн");
            ParentNames.Add("Викулович");
            ParentNames.Add("Викуловн");
            ParentNames.Add("Викулич");
            ParentNames.Add("Викуличн");
            ParentNames.Add("Виленович");
            ParentNames.Add("Виленовн");
            ParentNames.Add("Виленинович");
            ParentNames.Add("Вилениновн");
            ParentNames.Add("Вильгельмович");
            ParentNames.Add("Вильгельмовн");
            ParentNames.Add("Виссарионович");
            ParentNames.Add("Виссарионовн");
            ParentNames.Add("Виталиевич");
            ParentNames.Add("Виталиевн");
            ParentNames.Add("Витальевич");
            ParentNames.Add("Витальевн");
            ParentNames.Add("Витольдович");
            ParentNames.Add("Витольдовн");
            ParentNames.Add("Владиленович");
            ParentNames.Add("Владиленовн");
            ParentNames.Add("Владимирович");
            ParentNames.Add("Владимировн");
            ParentNames.Add("Владиславович");
            ParentNames.Add("Владиславовн");
            ParentNames.Add("Владиславич");
            ParentNames.Add("Владиславн");
            ParentNames.Add("Владленович");
            ParentNames.Add("Владленовн");
            ParentNames.Add("Власович");
            ParentNames.Add("Власовн");
            ParentNames.Add("Власиевич");
            ParentNames.Add("Власиевн");
            ParentNames.Add("Власьевич");
            ParentNames.Add("Власьевн");
            ParentNames.Add("Вонифатович");
            ParentNames.Add("Вонифатовн");
            ParentNames.Add("Вонифатиевич");
            ParentNames.Add("Вонифатиевн");
            ParentNames.Add("Вонифатьевич");
            ParentNames.Add("Вонифатьевн");
            ParentNames.Add("Всеволодович");
            ParentNames.Add("Всеволодовн");
            ParentNames.Add("Вуколович");
            ParentNames.Add("Вуколовн");
            ParentNames.Add("Вячеславович");
            ParentNames.Add("Вячеславовн");
            ParentNames.Add("Вячеславич");
            ParentNames.Add("Вячеславн");
            ParentNames.Add("Гавриилович");
            ParentNames.Add("Гаврииловн");
            ParentNames.Add("Гаврилович");
            ParentNames.Add("Гавриловн");
            ParentNames.Add("Галактионович");
            ParentNames.Add("Галактионовн");
            ParentNames.Add("Гелиевич");
            ParentNames.Add("Гелиевн");
            ParentNames.Add("Геннадиевич");
            ParentNames.Add("Геннадиевн");
            ParentNames.Add("Геннадьевич");
            ParentNames.Add("Геннадьевн");
            ParentNames.Add("Генрихович");
            ParentNames.Add("Генриховн");
            ParentNames.Add("Георгиевич");
            ParentNames.Add("Георгиевн");
            ParentNames.Add("Герасимович");
            ParentNames.Add("Герасимовн");
            ParentNames.Add("Германович");
            ParentNames.Add("Германовн");
            ParentNames.Add("Гермогенович");
            ParentNames.Add("Гермогеновн");
            ParentNames.Add("Глебович");
            ParentNames.Add("Глебовн");
            ParentNames.Add("Гордеевич");
            ParentNames.Add("Гордеевн");
            ParentNames.Add("Григорьевич");
            ParentNames.Add("Григорьевн");
            ParentNames.Add("Гуриевич");
            ParentNames.Add("Гуриевн");
            ParentNames.Add("Гурьевич");
            ParentNames.Add("Гурьевн");
            ParentNames.Add("Давидович");
            ParentNames.Add("Давидовн");
            ParentNames.Add("Давыдович");
            ParentNames.Add("Давыдовн");
            ParentNames.Add("Даниилович");
            ParentNames.Add("Данииловн");
            ParentNames.Add("Данилович");
            ParentNames.Add("Даниловн");
            ParentNames.Add("Дементиевич");
            ParentNames.Add("Дементиевн");
            ParentNames.Add("Дементьевич");
            ParentNames.Add("Дементьевн");
            ParentNames.Add("Демидович");
            ParentNames.Add("Демидовн");
            ParentNames.Add("Демьянович");
            ParentNames.Add("Демьяновн");
            ParentNames.Add("Денисович");
            ParentNames.Add("Денисовн");
            ParentNames.Add("Денисиевич");
            ParentNames.Add("Денисиевн");
            ParentNames.Add("Денисьевич");
            ParentNames.Add("Денисьевн");
            ParentNames.Add("Димитриевич");
            ParentNames.Add("Димитриевн");
            ParentNames.Add("Диомидович");
            ParentNames.Add("Диомидовн");
            ParentNames.Add("Дионисиевич");
            ParentNames.Add("Дионисиевн");
            ParentNames.Add("Дмитриевич");
            ParentNames.Add("Дмитриевн");
            ParentNames.Add("Донатович");
            ParentNames.Add("Донатовн");
            ParentNames.Add("Доримедонтович");
            ParentNames.Add("Доримедонтовн");
            ParentNames.Add("Дормедонтович");
            ParentNames.Add("Дормедонтовн");
            ParentNames.Add("Дормидонтович");
            ParentNames.Add("Дормидонтовн");
            ParentNames.Add("Дорофеевич");
            ParentNames.Add("Дорофеевн");
            ParentNames.Add("Евгениевич");
            ParentNames.Add("Евгениевн");
            ParentNames.Add("Евгеньевич");
            ParentNames.Add("Евгеньевн");
            ParentNames.Add("Евграфович");
            ParentNames.Add("Евграфовн");
            ParentNames.Add("Евграфьевич");
            ParentNames.Add("Евграфьевн");
            ParentNames.Add("Евдокимович");
            ParentNames.Add("Евдокимовн");
            ParentNames.Add("Евлампиевич");
            ParentNames.Add("Евлампиевн");
            ParentNames.Add("Евлампьевич");
            ParentNames.Add("Евлампьевн");
            ParentNames.Add("Евменович");
            ParentNames.Add("Евменовн");
            ParentNames.Add("Евмениевич");
            ParentNames.Add("Евмениевн");
            ParentNames.Add("Евменьевич");
            ParentNames.Add("Евменьевн");
            ParentNames.Add("Евсеевич");
            ParentNames.Add("Евсеевн");
            ParentNames.Add("Евстафиевич");
            ParentNames.Add("Евстафиевн");
            ParentNames.Add("Евстафьевич");
            ParentNames.Add("Евстафьевн");
            ParentNames.Add("Евстахиевич");
            ParentNames.Add("Евстахиевн");
            ParentNames.Add("Евстахьевич");
            ParentNames.Add("Евстахьевн");
            ParentNames.Add("Евстигнеевич");
            ParentNames.Add("Евстигнеевн");
            ParentNames.Add("Евстратович");
            ParentNames.Add("Евстратовн");
            ParentNames.Add("Евстратиевич");
            ParentNames.Add("Евстратиевн");
            ParentNames.Add("Евстратьевич");
            ParentNames.Add("Евстратьевн");
            ParentNames.Add("Евтихиевич");
            ParentNames.Add("Евтихиевн");
            ParentNames.Add("Евтихьевич");
            ParentNames.Add("Евтихьевн");
            ParentNames.Add("Евфимиевич");
            ParentNames.Add("Евфимиевн");
            ParentNames.Add("Евфимьевич");
            ParentNames.Add("Евфимьевн");
            ParentNames.Add("Егорович");
            ParentNames.Add("Егоровн");
            ParentNames.Add("Егориевич");
            ParentNames.Add("Егориевн");
            ParentNames.Add("Егорьевич");
            ParentNames.Add("Егорьевн");
            ParentNames.Add("Елизарович");
            ParentNames.Add("Елизаровн");
            ParentNames.Add("Елисеевич");
            ParentNames.Add("Елисеевн");
            ParentNames.Add("Елистратович");
            ParentNames.Add("Елистратовн");
            ParentNames.Add("Емельянович");
            ParentNames.Add("Емельяновн");
            ParentNames.Add("Епифанович");
            ParentNames.Add("Епифановн");
            ParentNames.Add("Епифаниевич");
            ParentNames.Add("Епифаниевн");
            ParentNames.Add("Епифаньевич");
            ParentNames.Add("Епифаньевн");
            ParentNames.Add("Еремеевич");
            ParentNames.Add("Еремеевн");
            ParentNames.Add("Ермилович");
            ParentNames.Add("Ермиловн");
            ParentNames.Add("Ермилич");
            ParentNames.Add("Ермиличн");
            ParentNames.Add("Ермильевич");
            ParentNames.Add("Ермильевн");
            ParentNames.Add("Ермолаевич");
            ParentNames.Add("Ермолаевн");
            ParentNames.Add("Ерофеевич");
            ParentNames.Add("Ерофеевн");
            ParentNames.Add("Ефимович");
            ParentNames.Add("Ефимовн");
            ParentNames.Add("Ефимиевич");
            ParentNames.Add("Ефимиевн");
            ParentNames.Add("Ефимьевич");
            ParentNames.Add("Ефимьевн");
            ParentNames.Add("Ефремович");
            ParentNames.Add("Ефремовн");
            ParentNames.Add("Ефремиевич");
            ParentNames.Add("Ефремиевн");
            ParentNames.Add("Ефремьевич");
            ParentNames.Add("Ефремьевн");
            ParentNames.Add("Захарович");
            ParentNames.Add("Захаровн");
            ParentNames.Add("Захариевич");
            ParentNames.Add("Захариевн");
            ParentNames.Add("Захарьевич");
            ParentNames.Add("Захарьевн");
            ParentNames.Add("Зенонович");
            ParentNames.Add("Зеноновн");
            ParentNames.Add("Зиновиевич");
            ParentNames.Add("Зиновиевн");
            ParentNames.Add("Зиновьевич");
            ParentNames.Add("Зиновьевн");
            ParentNames.Add("Зосимович");
            ParentNames.Add("Зосимовн");
            ParentNames.Add("Зосимич");
            ParentNames.Add("Зосимичн");
            ParentNames.Add("Иакимович");
            ParentNames.Add("Иакимовн");
            ParentNames.Add("Иакинфович");
            ParentNames.Add("Иакинфовн");
            // For Ивановна, the nearest entry before it in sort order is Ивановн, which it starts
            // with, leaving the ending а. For Ивановичем it is Иванович, leaving ем. isParentName
            // settles both with one search and never shortens its key.
            ParentNames.Add("Иванович");
            ParentNames.Add("Ивановн");
            ParentNames.Add("Игнатович");
            ParentNames.Add("Игнатовн");
            ParentNames.Add("Игнатиевич");
            ParentNames.Add("Игнатиевн");
            ParentNames.Add("Игнатьевич");
            ParentNames.Add("Игнатьевн");
            ParentNames.Add("Игоревич");
            ParentNames.Add("Игоревн");
            ParentNames.Add("Измаилович");
            ParentNames.Add("Измаиловн");
            ParentNames.Add("Измайлович");
            ParentNames.Add("Измайловн");
            ParentNames.Add("Изосимович");
            ParentNames.Add("Изосимовн");
            ParentNames.Add("Изотович");
            ParentNames.Add("Изотовн");
            ParentNames.Add("Иларионович");
            ParentNames.Add("Иларионовн");
            ParentNames.Add("Илиодорович");
            ParentNames.Add("Илиодоровн");
            // Ильич and the stem Ильиничн are irregular patronymics, entered as written. Ильиничн
            // with а gives Ильинична, which sorts right after Ильиничн. Ильича passes through
            // Ильич with the ending а.
            ParentNames.Add("Ильич");
            ParentNames.Add("тв");
            ParentNames.Add("Ильичом");
            ParentNames.Add("Ильиничн");
            ParentNames.Add("Иннокентиевич");
            ParentNames.Add("Иннокентиевн");
            ParentNames.Add("Иннокентьевич");
            ParentNames.Add("Иннокентьевн");
            ParentNames.Add("Иоаннович");
            ParentNames.Add("Иоанновн");
            ParentNames.Add("Ионич");
            ParentNames.Add("Ионичн");
            ParentNames.Add("Иосифович");
            ParentNames.Add("Иосифовн");
            ParentNames.Add("Ипатович");
            ParentNames.Add("Ипатовн");
            ParentNames.Add("Ипатиевич");
            ParentNames.Add("Ипатиевн");
            ParentNames.Add("Ипатьевич");
            ParentNames.Add("Ипатьевн");
            ParentNames.Add("Ипполитович");
            ParentNames.Add("Ипполитовн");
            ParentNames.Add("Исаакович");
            ParentNames.Add("Исааковн");
            ParentNames.Add("Исаакиевич");
            ParentNames.Add("Исаакиевн");
            ParentNames.Add("Исаевич");
            ParentNames.Add("Исаевн");
            ParentNames.Add("Исакович");
            ParentNames.Add("Исаковн");
            ParentNames.Add("Исакиевич");
            ParentNames.Add("Исакиевн");
            ParentNames.Add("Исидорович");
            ParentNames.Add("Исидоровн");
            ParentNames.Add("Иустинович");
            ParentNames.Add("Иустиновн");
            ParentNames.Add("Казимирович");
            ParentNames.Add("Казимировн");
            ParentNames.Add("Каллиникович");
            ParentNames.Add("Каллиниковн");
            ParentNames.Add("Каллистратович");
            ParentNames.Add("Каллистратовн");
            ParentNames.Add("Капитонович");
            ParentNames.Add("Капитоновн");
            ParentNames.Add("Карлович");
            ParentNames.Add("Карловн");
            ParentNames.Add("Карпович");
            ParentNames.Add("Карповн");
            ParentNames.Add("Касьянович");
            ParentNames.Add("Касьяновн");
            ParentNames.Add("Кимович");
            ParentNames.Add("Кимовн");
            ParentNames.Add("Киприанович");
            ParentNames.Add("Киприановн");
            ParentNames.Add("Кириакович");
            ParentNames.Add("Кириаковн");
            ParentNames.Add("Кирьякович");
            ParentNames.Add("Кирьяковн");
            ParentNames.Add("Кириллович");
            ParentNames.Add("Кирилловн");
            ParentNames.Add("Кирсанович");
            ParentNames.Add("Кирсановн");
            ParentNames.Add("Клавдиевич");
            ParentNames.Add("Клавдиевн");
            ParentNames.Add("Климович");
            ParentNames.Add("Климовн");
            ParentNames.Add("Климентович");
            ParentNames.Add("Климентовн");
            ParentNames.Add("Климентиевич");
            ParentNames.Add("Климентиевн");
            ParentNames.Add("Климентьевич");
            ParentNames.Add("Климентьевн");
            ParentNames.Add("Кондратович");
            ParentNames.Add("Кондратовн");
            ParentNames.Add("Кондратьевич");
            ParentNames.Add("Кондратьевн");
            ParentNames.Add("Кононович");
            ParentNames.Add("Кононовн");
            ParentNames.Add("Константинович");
            ParentNames.Add("Константиновн");
            ParentNames.Add("Корнеевич");
            ParentNames.Add("Корнеевн");
            ParentNames.Add("Корнилович");
            ParentNames.Add("Корниловн");
            ParentNames.Add("Корнилиевич");
            ParentNames.Add("Корнилиевн");
            ParentNames.Add("Корнильевич");
            ParentNames.Add("Корнильевн");
            ParentNames.Add("Ксенофонтович");
            ParentNames.Add("Ксенофонтовн");
            // Another irregular pair: the masculine Кузьмич and the stem Кузьминичн. Кузьминичне
            // sorts between the two, right after Кузьминичн, so that stem is the neighbour found,
            // and е is the ending. Кузьмича sorts right after Кузьмич and passes with а.
            ParentNames.Add("Кузьмич");
            ParentNames.Add("Кузьминичн");
            ParentNames.Add("Куприянович");
            ParentNames.Add("Куприяновн");
            ParentNames.Add("Лаврович");
            ParentNames.Add("Лавровн");
            ParentNames.Add("Лаврентиевич");
            ParentNames.Add("Лаврентиевн");
            ParentNames.Add("Лаврентьевич");
            ParentNames.Add("Лаврентьевн");
            ParentNames.Add("Лазаревич");
            ParentNames.Add("Лазаревн");
            ParentNames.Add("Ларионович");
            ParentNames.Add("Ларионовн");
            ParentNames.Add("Львович");
            ParentNames.Add("Львовн");
            ParentNames.Add("Леонович");
            ParentNames.Add("Леоновн");
            ParentNames.Add("Леонардович");
            ParentNames.Add("Леонардовн");
            ParentNames.Add("Леонидович");
            ParentNames.Add("Леонидовн");
            ParentNames.Add("Леонтиевич");
            ParentNames.Add("Леонтиевн");
            ParentNames.Add("Леонтьевич");
            ParentNames.Add("Леонтьевн");
            ParentNames.Add("Леопольдович");
            ParentNames.Add("Леопольдовн");
            ParentNames.Add("Логвинович");
            ParentNames.Add("Логвиновн");
            ParentNames.Add("Лукич");
            ParentNames.Add("Лукиничн");
            ParentNames.Add("Лукьянович");
            ParentNames.Add("Лукьяновн");
            ParentNames.Add("Маврикиевич");
            ParentNames.Add("Маврикиевн");
            ParentNames.Add("Маврикьевич");
            ParentNames.Add("Маврикьевн");
            ParentNames.Add("Маевич");
            ParentNames.Add("Маевн");
            ParentNames.Add("Макарович");
            ParentNames.Add("Макаровн");
            ParentNames.Add("Макариевич");
            ParentNames.Add("Макариевн");
            ParentNames.Add("Макарьевич");
            ParentNames.Add("Макарьевн");
            ParentNames.Add("Максимович");
            ParentNames.Add("Максимовн");
            ParentNames.Add("Максимианович");
            ParentNames.Add("Максимиановн");
            ParentNames.Add("Максимилианович");
            ParentNames.Add("Максимилиановн");
            ParentNames.Add("Максимильянович");
            ParentNames.Add("Максимильяновн");
            ParentNames.Add("Мануилович");
            ParentNames.Add("Мануиловн");
            ParentNames.Add("Маркович");
            ParentNames.Add("Марковн");
            ParentNames.Add("Маркелович");
            ParentNames.Add("Маркеловн");
            ParentNames.Add("Марленович");
            ParentNames.Add("Марленовн");
            ParentNames.Add("Мартимьянович");
            ParentNames.Add("Мартимьяновн");
            ParentNames.Add("Мартинович");
            ParentNames.Add("Мартиновн");
            ParentNames.Add("Мартинианович");
            ParentNames.Add("Мартиниановн");
            ParentNames.Add("Мартынович");
            ParentNames.Add("Мартыновн");
            ParentNames.Add("Мартьянович");
            ParentNames.Add("Мартьяновн");
            ParentNames.Add("Матвеевич");
            ParentNames.Add("Матвеевн");
            ParentNames.Add("Мелентиевич");
            ParentNames.Add("Мелентиевн");
            ParentNames.Add("Мелентьевич");
            ParentNames.Add("Мелентьевн");
            ParentNames.Add("Мелетиевич");
            ParentNames.Add("Мелетиевн");
            ParentNames.Add("Мелетьевич");
            ParentNames.Add("Мелетьевн");
            ParentNames.Add("Меркулович");
            ParentNames.Add("Меркуловн");
            ParentNames.Add("Меркуриевич");
            ParentNames.Add("Меркуриевн");
            ParentNames.Add("Меркурьевич");
            ParentNames.Add("Меркурьевн");
            ParentNames.Add("Мефодиевич");
            ParentNames.Add("Мефодиевн");
            ParentNames.Add("Мефодьевич");
            ParentNames.Add("Мефодьевн");
            ParentNames.Add("Милиевич");
            ParentNames.Add("Милиевн");
            ParentNames.Add("Минич");
            ParentNames.Add("Миничн");
            ParentNames.Add("Минаевич");
            ParentNames.Add("Минаевн");
            ParentNames.Add("Миронович");
            ParentNames.Add("Мироновн");
            ParentNames.Add("Митрофанович");
            ParentNames.Add("Митрофановн");
            ParentNames.Add("Митрофаниевич");
            ParentNames.Add("Митрофаниевн");
            ParentNames.Add("Митрофаньевич");
            ParentNames.Add("Митрофаньевн");
            ParentNames.Add("Михаилович");
            ParentNames.Add("Михаиловн");
            ParentNames.Add("Михайлович");
            ParentNames.Add("Михайловн");
            ParentNames.Add("Михеевич");
            ParentNames.Add("Михеевн");
            ParentNames.Add("Модестович");
            ParentNames.Add("Модестовн");
            ParentNames.Add("Моисеевич");
            ParentNames.Add("Моисеевн");
            ParentNames.Add("Мокеевич");
            ParentNames.Add("Мокеевн");
            ParentNames.Add("Мокиевич");
            ParentNames.Add("Мокиевн");
            ParentNames.Add("Мстиславович");
            ParentNames.Add("Мстиславовн");
            ParentNames.Add("Мстиславич");
            ParentNames.Add("Мстиславн");
            ParentNames.Add("Назарович");
            ParentNames.Add("Назаровн");
            ParentNames.Add("Назариевич");
            ParentNames.Add("Назариевн");
            ParentNames.Add("Назарьевич");
            ParentNames.Add("Назарьевн");
            ParentNames.Add("Наркисович");
            ParentNames.Add("Наркисовн");
            ParentNames.Add("Наумович");
            ParentNames.Add("Наумовн");
            ParentNames.Add("Нестерович");
            ParentNames.Add("Нестеровн");
            ParentNames.Add("Несторович");
            ParentNames.Add("Несторовн");
            ParentNames.Add("Нефедович");
            ParentNames.Add("Нефедовн");
            ParentNames.Add("Никандрович");
            ParentNames.Add("Никандровн");
            ParentNames.Add("Никанорович");
            ParentNames.Add("Никаноровн");
            // Никитич and Никитичн are the short -ич type. Никитича and Никитичем sort between the
            // two entries, so they pass through Никитич with а and ем.
            ParentNames.Add("Никитич");
            ParentNames.Add("Никитичн");
            ParentNames.Add("Никифорович");
            ParentNames.Add("Никифоровн");
            ParentNames.Add("Никодимович");
            ParentNames.Add("Никодимовн");
            ParentNames.Add("Николаевич");
            ParentNames.Add("Николаевн");
            ParentNames.Add("Никонович");
            ParentNames.Add("Никоновн");
            ParentNames.Add("Нилович");
            ParentNames.Add("Ниловн");
            ParentNames.Add("Нифонтович");
            ParentNames.Add("Нифонтовн");
            ParentNames.Add("Олегович");
            ParentNames.Add("Олеговн");
            ParentNames.Add("Олимпиевич");
            ParentNames.Add("Олимпиевн");
            ParentNames.Add("Онисимович");
            ParentNames.Add("Онисимовн");
            ParentNames.Add("Онуфриевич");
            ParentNames.Add("Онуфриевн");
            ParentNames.Add("Орестович");
            ParentNames.Add("Орестовн");
            ParentNames.Add("Осипович");
            ParentNames.Add("Осиповн");
            ParentNames.Add("Оскарович");
            ParentNames.Add("Оскаровн");
            ParentNames.Add("Остапович");
            ParentNames.Add("Остаповн");
            ParentNames.Add("Павлович");
            ParentNames.Add("Павловн");
            ParentNames.Add("Павлинович");
            ParentNames.Add("Павлиновн");
            ParentNames.Add("Палладиевич");
            ParentNames.Add("Палладиевн");
            ParentNames.Add("Палладьевич");
            ParentNames.Add("Палладьевн");
            ParentNames.Add("Памфилович");
            ParentNames.Add("Памфиловн");
            ParentNames.Add("Памфильевич");
            ParentNames.Add("Памфильевн");
            ParentNames.Add("Панкратович");
            ParentNames.Add("Панкратовн");
            ParentNames.Add("Панкратиевич");
            ParentNames.Add("Панкратиевн");
            ParentNames.Add("Панкратьевич");
            ParentNames.Add("Панкратьевн");
            ParentNames.Add("Пантелеевич");
            ParentNames.Add("Пантелеевн");
            ParentNames.Add("Пантелеймонович");
            ParentNames.Add("Пантелеймоновн");
            ParentNames.Add("Панфилович");
            ParentNames.Add("Панфиловн");
            ParentNames.Add("Парамонович");
            ParentNames.Add("Парамоновн");
            ParentNames.Add("Парменович");
            ParentNames.Add("Парменовн");
            ParentNames.Add("Парменович");
            ParentNames.Add("Парменовн");
            ParentNames.Add("Парфенович");
            ParentNames.Add("Парфеновн");
            ParentNames.Add("Парфениевич");
            ParentNames.Add("Парфениевн");
            ParentNames.Add("Парфеньевич");
            ParentNames.Add("Парфеньевн");
            ParentNames.Add("Парфентьевич");
            ParentNames.Add("Парфентьевн");
            ParentNames.Add("Патрикеевич");
            ParentNames.Add("Патрикеевн");
            ParentNames.Add("Патрикиевич");
            ParentNames.Add("Патрикиевн");
            ParentNames.Add("Пафнутиевич");
            ParentNames.Add("Пафнутиевн");
            ParentNames.Add("Пафнутьевич");
            ParentNames.Add("Пафнутьевн");
            ParentNames.Add("Пахомович");
            ParentNames.Add("Пахомовн");
            ParentNames.Add("Пахомиевич");
            ParentNames.Add("Пахомиевн");
            ParentNames.Add("Пахомьевич");
            ParentNames.Add("Пахомьевн");
            ParentNames.Add("Петрович");
            ParentNames.Add("Петровн");
            ParentNames.Add("Пименович");
            ParentNames.Add("Пименовн");
            ParentNames.Add("Платонович");
            ParentNames.Add("Платоновн");
            ParentNames.Add("Полиевктович");
            ParentNames.Add("Полиевктовн");
            ParentNames.Add("Полиектович");
            ParentNames.Add("Полиектовн");
            ParentNames.Add("Поликарпович");
            ParentNames.Add("Поликарповн");
            ParentNames.Add("Поликарпиевич");
            ParentNames.Add("Поликарпиевн");
            ParentNames.Add("Поликарпьевич");
            ParentNames.Add("Поликарпьевн");
            ParentNames.Add("Порфирович");
            ParentNames.Add("Порфировн");
            ParentNames.Add("Порфириевич");
            ParentNames.Add("Порфириевн");
            ParentNames.Add("Порфирьевич");
            ParentNames.Add("Порфирьевн");
            ParentNames.Add("Потапович");
            ParentNames.Add("Потаповн");
            ParentNames.Add("Прович");
            ParentNames.Add("Провн");
            ParentNames.Add("Проклович");
            ParentNames.Add("Прокловн");
            ParentNames.Add("Прокопович");
            ParentNames.Add("Прокоповн");
            ParentNames.Add("Прокопиевич");
            ParentNames.Add("Прокопиевн");
            ParentNames.Add("Прокопьевич");
            ParentNames.Add("Прокопьевн");
            ParentNames.Add("Прокофьевич");
            ParentNames.Add("Прокофьевн");
            ParentNames.Add("Протасович");
            ParentNames.Add("Протасовн");
            ParentNames.Add("Протасиевич");
            ParentNames.Add("Протасиевн");
            ParentNames.Add("Протасьевич");
            ParentNames.Add("Протасьевн");
            ParentNames.Add("Прохорович");
            ParentNames.Add("Прохоровн");
            ParentNames.Add("Радиевич");
            ParentNames.Add("Радиевн");
            ParentNames.Add("Рафаилович");
            ParentNames.Add("Рафаиловн");
            ParentNames.Add("Робертович");
            ParentNames.Add("Робертовн");
            ParentNames.Add("Родионович");
            ParentNames.Add("Родионовн");
            ParentNames.Add("Романович");
            ParentNames.Add("Романовн");
            ParentNames.Add("Ростиславович");
            ParentNames.Add("Ростиславовн");
            ParentNames.Add("Ростиславич");
            ParentNames.Add("Ростиславн");
            ParentNames.Add("Рудольфович");
            ParentNames.Add("Рудольфовн");
            ParentNames.Add("Рюрикович");
            ParentNames.Add("Рюриковн");
            ParentNames.Add("Саввич");
            ParentNames.Add("Саввичн");
            ParentNames.Add("Савватеевич");
            ParentNames.Add("Савватеевн");
            ParentNames.Add("Савватиевич");
            ParentNames.Add("Савватиевн");
            ParentNames.Add("Савватьевич");
            ParentNames.Add("Савватьевн");
            ParentNames.Add("Савелович");
            ParentNames.Add("Савеловн");
            ParentNames.Add("Савелиевич");
            ParentNames.Add("Савелиевн");
            ParentNames.Add("Савельевич");
            ParentNames.Add("Савельевн");
            ParentNames.Add("Самойлович");
            ParentNames.Add("Самойловн");
            ParentNames.Add("Самсонович");
            ParentNames.Add("Самсоновн");
            ParentNames.Add("Самуилович");
            ParentNames.Add("Самуиловн");
            ParentNames.Add("Святославович");
            ParentNames.Add("Святославовн");
            ParentNames.Add("Святославич");
            ParentNames.Add("Святославн");
            ParentNames.Add("Севастьянович");
            ParentNames.Add("Севастьяновн");
            ParentNames.Add("Северьянович");
            ParentNames.Add("Северьяновн");
            ParentNames.Add("Селиванович");
            ParentNames.Add("Селивановн");
            ParentNames.Add("Селиверстович");
            ParentNames.Add("Селиверстовн");
            ParentNames.Add("Селифанович");
            ParentNames.Add("Селифановн");
            ParentNames.Add("Семенович");
            ParentNames.Add("Семеновн");
            ParentNames.Add("Серафимович");
            ParentNames.Add("Серафимовн");
            // Сергеевич and the stem Сергеевн accept Сергеевича, Сергеевичем, Сергеевна and
            // Сергеевной, the same way as the other -евич pairs.
            ParentNames.Add("Сергеевич");
            ParentNames.Add("Сергеевн");
            ParentNames.Add("Сидорович");
            ParentNames.Add("Сидоровн");
            ParentNames.Add("Силантиевич");
            ParentNames.Add("Силантиевн");
            ParentNames.Add("Силантьевич");
            ParentNames.Add("Силантьевн");
            ParentNames.Add("Сильвестрович");
            ParentNames.Add("Сильвестровн");
            ParentNames.Add("Симонович");
            ParentNames.Add("Симоновн");
            ParentNames.Add("Созонович");
            ParentNames.Add("Созоновн");
            ParentNames.Add("Созонтович");
            ParentNames.Add("Созонтовн");
            ParentNames.Add("Созонтьевич");
            ParentNames.Add("Созонтьевн");
            ParentNames.Add("Соломонович");
            ParentNames.Add("Соломоновн");
            ParentNames.Add("Софонович");
            ParentNames.Add("Софоновн");
            ParentNames.Add("Софониевич");
            ParentNames.Add("Софониевн");
            ParentNames.Add("Софоньевич");
            ParentNames.Add("Софоньевн");
            ParentNames.Add("Софронович");
            ParentNames.Add("Софроновн");
            ParentNames.Add("Софрониевич");
            ParentNames.Add("Софрониевн");
            ParentNames.Add("Софроньевич");
            ParentNames.Add("Софроньевн");
            ParentNames.Add("Спиридонович");
            ParentNames.Add("Спиридоновн");
            ParentNames.Add("Спиридониевич");
            ParentNames.Add("Спиридониевн");
            ParentNames.Add("Спиридоньевич");
            ParentNames.Add("Спиридоньевн");
            ParentNames.Add("Станиславович");
            ParentNames.Add("Станиславовн");
            ParentNames.Add("Станиславич");
            ParentNames.Add("Станиславн");
            ParentNames.Add("Степанович");
            ParentNames.Add("Степановн");
            ParentNames.Add("Сысоевич");
            ParentNames.Add("Сысоевн");
            ParentNames.Add("Тарасович");
            ParentNames.Add("Тарасовн");
            ParentNames.Add("Терентиевич");
            ParentNames.Add("Терентиевн");
            ParentNames.Add("Терентьевич");
            ParentNames.Add("Терентьевн");
            ParentNames.Add("Тимофеевич");
            ParentNames.Add("Тимофеевн");
            ParentNames.Add("Тимурович");
            ParentNames.Add("Тимуровн");
            ParentNames.Add("Титович");
            ParentNames.Add("Титовн");
            ParentNames.Add("Тихонович");
            ParentNames.Add("Тихоновн");
            ParentNames.Add("Трифилиевич");
            ParentNames.Add("Трифилиевн");
            ParentNames.Add("Трифильевич");
            ParentNames.Add("Трифильевн");
            ParentNames.Add("Трифонович");
            ParentNames.Add("Трифоновн");
            ParentNames.Add("Трофимович");
            ParentNames.Add("Трофимовн");
            ParentNames.Add("Ульянович");
            ParentNames.Add("Ульяновн");
            ParentNames.Add("Устинович");
            ParentNames.Add("Устиновн");
            ParentNames.Add("Фадеевич");
            ParentNames.Add("Фадеевн");
            ParentNames.Add("Федорович");
            ParentNames.Add("Федоровн");
            ParentNames.Add("Федосович");
            ParentNames.Add("Федосовн");
            ParentNames.Add("Федосеевич");
            ParentNames.Add("Федосеевн");
            ParentNames.Add("Федотович");
            ParentNames.Add("Федотовн");
            ParentNames.Add("Федотиевич");
            ParentNames.Add("Федотиевн");
            ParentNames.Add("Федотьевич");
            ParentNames.Add("Федотьевн");
            ParentNames.Add("Феликсович");
            ParentNames.Add("Феликсовн");
            ParentNames.Add("Феоктистович");
            ParentNames.Add("Феоктистовн");
            ParentNames.Add("Феофанович");
            ParentNames.Add("Феофановн");
            ParentNames.Add("Феофилович");
            ParentNames.Add("Феофиловн");
            ParentNames.Add("Феофилактович");
            ParentNames.Add("Феофилактовн");
            ParentNames.Add("Ферапонтович");
            ParentNames.Add("Ферапонтовн");
            ParentNames.Add("Филаретович");
            ParentNames.Add("Филаретовн");
            ParentNames.Add("Филатович");
            ParentNames.Add("Филатовн");
            ParentNames.Add("Филимонович");
            ParentNames.Add("Филимоновн");
            ParentNames.Add("Филипьевич");
            ParentNames.Add("Филипьевн");
            ParentNames.Add("Филиппович");
            ParentNames.Add("Филипповн");
            ParentNames.Add("Фирсович");
            ParentNames.Add("Фирсовн");
            ParentNames.Add("Флегонтович");
            ParentNames.Add("Флегонтовн");
            ParentNames.Add("Фокич");
            ParentNames.Add("Фокичн");
            ParentNames.Add("Фомич");
            ParentNames.Add("Фоминичн");
            ParentNames.Add("Фотиевич");
            ParentNames.Add("Фотиевн");
            ParentNames.Add("Фотьевич");
            ParentNames.Add("Фотьевн");
            ParentNames.Add("Фридрихович");
            ParentNames.Add("Фридриховн");
            ParentNames.Add("Фролович");
            ParentNames.Add("Фроловн");
            ParentNames.Add("Харитонович");
            ParentNames.Add("Харитоновн");
            ParentNames.Add("Харитониевич");
            ParentNames.Add("Харитониевн");
            ParentNames.Add("Харитоньевич");
            ParentNames.Add("Харитоньевн");
            ParentNames.Add("Харламович");
            ParentNames.Add("Харламовн");
            ParentNames.Add("Харлампович");
            ParentNames.Add("Харламповн");
            ParentNames.Add("Харлампиевич");
            ParentNames.Add("Харлампиевн");
            ParentNames.Add("Харлампьевич");
            ParentNames.Add("Харлампьевн");
            ParentNames.Add("Хрисанфович");
            ParentNames.Add("Хрисанфовн");
            ParentNames.Add("Христофорович");
            ParentNames.Add("Христофоровн");
            ParentNames.Add("Эдуардович");
            ParentNames.Add("Эдуардовн");
            ParentNames.Add("Эмилиевич");
            ParentNames.Add("Эмилиевн");
            ParentNames.Add("Эмильевич");
            ParentNames.Add("Эмильевн");
            ParentNames.Add("Эммануилович");
            ParentNames.Add("Эммануиловн");
            ParentNames.Add("Эрнестович");
            ParentNames.Add("Эрнестовн");
            ParentNames.Add("Юлианович");
            ParentNames.Add("Юлиановн");
            ParentNames.Add("Юлиевич");
            ParentNames.Add("Юлиевн");
            ParentNames.Add("Юльевич");
            ParentNames.Add("Юльевн");
            ParentNames.Add("Юрьевич");
            ParentNames.Add("Юрьевн");
            ParentNames.Add("Якимович");
            ParentNames.Add("Якимовн");
            ParentNames.Add("Яковлевич");
            ParentNames.Add("Яковлевн");
            ParentNames.Add("Ярославович");
            ParentNames.Add("Ярославовн");
            ParentNames.Add("Ярославич");
            ParentNames.Add("Ярославн");

            // Uses the default comparer, which is also the comparer isParentName gets when it
            // calls BinarySearch without an argument. Changing only one of the two calls would
            // make the search run over a list in an order it does not expect.
            ParentNames.Sort();

            // Job-title words in lower case. Unlike the name lists, these are complete words, not
            // stems, so an entry is itself a valid form, and WordsEndings only adds case endings
            // to it.
            Professions.Add("авиадиспетчер");
            Professions.Add("автогонщик");
            Professions.Add("автомеханик");
            Professions.Add("автослесарь");
            Professions.Add("агент");
            Professions.Add("агроном");
            Professions.Add("адвокат");
            Professions.Add("администратор");
            Professions.Add("актер");
            Professions.Add("акушер");
            Professions.Add("альпинист");
            Professions.Add("аналитик");
            Professions.Add("андролог");
            Professions.Add("анестезиолог");
            Professions.Add("аниматор");
            Professions.Add("аппаратчик");
            Professions.Add("артист");
            Professions.Add("археолог");
            Professions.Add("архивариус");
            Professions.Add("архитектор");
            Professions.Add("ассистент");
            Professions.Add("астроном");
            Professions.Add("аудитор");
            Professions.Add("байер");
            Professions.Add("балетмейстер");
            Professions.Add("банкир");
            Professions.Add("бармен");
            Professions.Add("библиограф");
            Professions.Add("библиотекарь");
            Professions.Add("биоинженер");
            Professions.Add("биолог");
            Professions.Add("биофизик");
            Professions.Add("биохимик");
            Professions.Add("блогер");
            Professions.Add("бондарь");
            Professions.Add("бортинженер");
            Professions.Add("бортмеханик");
            Professions.Add("бортпроводник");
            Professions.Add("ботаник");
            Professions.Add("бригадир");
            Professions.Add("брокер");
            Professions.Add("булочник");
            Professions.Add("бульдозерист");
            Professions.Add("бухгалтер");
            Professions.Add("вальцовщик");
            Professions.Add("венеролог");
            Professions.Add("верстальщик");
            Professions.Add("ветеринар");
            Professions.Add("визажист");
            Professions.Add("винодел");
            Professions.Add("вирусолог");
            Professions.Add("водитель");
            Professions.Add("водолаз");
            Professions.Add("воздухоплаватель");
            Professions.Add("воспитатель");
            Professions.Add("востоковед");
            // Passed as the second argument of isSameSubject, врач matches врача, врачу, врачом
            // and враче, through а, у, ом and е.
            Professions.Add("врач");
            Professions.Add("вышивальщица");
            Professions.Add("генетик");
            Professions.Add("генный");
            Professions.Add("геодезист");
            Professions.Add("геолог");
            Professions.Add("геоэколог");
            Professions.Add("гид");
            Professions.Add("гидролог");
            Professions.Add("гинеколог");
            Professions.Add("горняк");
            Professions.Add("грузчик");
            Professions.Add("дворник");
            Professions.Add("дегустатор");
            Professions.Add("делопроизводитель");
            Professions.Add("депутат");
            Professions.Add("дерматовенеролог");
            Professions.Add("дерматолог");
            Professions.Add("детектив");
            Professions.Add("дефектолог");
            Professions.Add("диджей");
            Professions.Add("диетолог");
            Professions.Add("дизайнер");
            Professions.Add("диктор");
            Professions.Add("дипломат");
            // With isSameSubject, директор accepts директора, директору, директором and директоре.
            // Директора with a capital letter fails, because the prefix test there is
            // case-sensitive.
            Professions.Add("директор");
            Professions.Add("дирижер");
            Professions.Add("диспетчер");
            Professions.Add("дистрибутор");
            Professions.Add("дорожный");
            Professions.Add("доярка");
            Professions.Add("драпировщик");
            Professions.Add("египтолог");
            Professions.Add("животновод");
            Professions.Add("журналист");
            Professions.Add("заведующий");
            Professions.Add("закройщик");
            Professions.Add("заместитель");
            Professions.Add("звукооператор");
            Professions.Add("звукорежиссер");
            Professions.Add("зоолог");
            Professions.Add("издатель");
            Professions.Add("изобретатель");
            Professions.Add("иллюстратор");
            Professions.Add("имиджмейкер");
            Professions.Add("иммунолог");
            // инженер with а, у, ом or е covers инженера, инженеру, инженером and инженере in the
            // same way.
            Professions.Add("инженер");
            Professions.Add("инкассатор");
            Professions.Add("инспектор");
            Professions.Add("инструктор");
            Professions.Add("интегратор");
            Professions.Add("инфекционист");
            Professions.Add("искусствовед");
            Professions.Add("исполняющий");
            Professions.Add("испытатель");
            Professions.Add("историк");
            Professions.Add("ихтиолог");
            Professions.Add("каменщик");
            Professions.Add("капитан");
            Professions.Add("кардиолог");
            Professions.Add("кардиохирург");
            Professions.Add("картограф");
            Professions.Add("каскадер");
            Professions.Add("кассир");
            Professions.Add("кинодраматург");
            Professions.Add("кинолог");
            Professions.Add("киномеханик");
            Professions.Add("кинооператор");
            Professions.Add("кинорежиссер");
            Professions.Add("кладовщик");
            Professions.Add("кодер");
            Professions.Add("комбайнер");
            Professions.Add("композитор");
            Professions.Add("конвоир");
            Professions.Add("кондитер");
            Professions.Add("конструктор");
            Professions.Add("консультант");
            Professions.Add("копирайтер");
            Professions.Add("корректор");
            Professions.Add("косметолог");
            Professions.Add("космонавт");
            Professions.Add("крановщик");
            Professions.Add("краснодеревщик");
            Professions.Add("критик");
            Professions.Add("кровельщик");
            Professions.Add("культуролог");
            Professions.Add("курьер");
            Professions.Add("лаборант");
            Professions.Add("ландшафтный");
            Professions.Add("летчик");
            Professions.Add("лингвист");
            Professions.Add("литейщик");
            Professions.Add("лоббист");
            Professions.Add("логист");
            Professions.Add("логопед");
            Professions.Add("лоцман");
            Professions.Add("маклер");
            Professions.Add("маляр");
            Professions.Add("манекенщица");
            Professions.Add("маникюрша");
            Professions.Add("мануалист");
            Professions.Add("маркетолог");
            Professions.Add("маркшейдер");
            Professions.Add("массажист");
            Professions.Add("мастер");
            Professions.Add("математик");
            Professions.Add("матрос");
            Professions.Add("машинист");
            Professions.Add("машинистка");
            Professions.Add("медиа");
            Professions.Add("медицинская");
            Professions.Add("менеджер");
            Professions.Add("мерчендайзер");
            Professions.Add("месильщик");
            Professions.Add("металлург");
            Professions.Add("метеоролог");
            Professions.Add("механик");
            Professions.Add("микробиолог");
            Professions.Add("милиционер");
            Professions.Add("министр");
            Professions.Add("модель");
            Professions.Add("монтажник");
            Professions.Add("моряк");
            Professions.Add("моторист");
            Professions.Add("музыкант");
            Professions.Add("мультипликатор");
            Professions.Add("мусоропроводчик");
            Professions.Add("мусорщик");
            Professions.Add("мясник");
            Professions.Add("надзиратель");
            Professions.Add("наладчик");
            Professions.Add("нанотехнолог");
            Professions.Add("настройщик");
            Professions.Add("начальник");
            Professions.Add("невролог");
            Professions.Add("невропатолог");
            Professions.Add("нейрохирург");
            Professions.Add("нефролог");
            Professions.Add("нотариус");
            Professions.Add("облицовщик");
            Professions.Add("окулист");
            Professions.Add("онколог");
            Professions.Add("оператор");
            Professions.Add("орнитолог");
            Professions.Add("ортопед");
            Professions.Add("основатель");
            Professions.Add("отделочник");
            Professions.Add("оториноларинголог");
            Professions.Add("офтальмолог");
            Professions.Add("охотник");
            Professions.Add("охранник");
            Professions.Add("оценщик");
            Professions.Add("палеонтолог");
            Professions.Add("парикмахер");
            Professions.Add("пастух");
            Professions.Add("педагог");
            Professions.Add("педиатр");
            Professions.Add("пекарь");
            Professions.Add("переводчик");
            Professions.Add("переплетчик");
            Professions.Add("печатник");
            Professions.Add("писатель");
            Professions.Add("плотник");
            Professions.Add("повар");
            Professions.Add("пожарный");
            Professions.Add("политолог");
            Professions.Add("полицейский");
            Professions.Add("портной");
            Professions.Add("портье");
            Professions.Add("постановщик");
            Professions.Add("почвовед");
            Professions.Add("почтальон");
            Professions.Add("правовед");
            Professions.Add("представитель");
            Professions.Add("преподаватель");
            Professions.Add("пристав");
            Professions.Add("президент");
            Professions.Add("проводник");
            Professions.Add("программист");
            Professions.Add("продавец");
            Professions.Add("продюсер");
            Professions.Add("прозектор");
            Professions.Add("проктолог");
            Professions.Add("прокурор");
            Professions.Add("промоутер");
            Professions.Add("промышленный");
            Professions.Add("прораб");
            Professions.Add("проректор");
            Professions.Add("проходчик");
            Professions.Add("психиатр");
            Professions.Add("психолог");
            Professions.Add("психотерапевт");
            Professions.Add("пчеловод");
            Professions.Add("радиомеханик");
            Professions.Add("радист");
            Professions.Add("реабилитолог");
            Professions.Add("реаниматолог");
            Professions.Add("редактор");
            Professions.Add("режиссер");
            Professions.Add("ректор");
            Professions.Add("религиовед");
            Professions.Add("ремонтник");
            Professions.Add("реставратор");
            Professions.Add("референт");
            Professions.Add("риелтор");
            Professions.Add("рихтовщик");
            Professions.Add("руководитель");
            Professions.Add("рыбак");
            Professions.Add("садовник");
            Professions.Add("сантехник");
            Professions.Add("сапожник");
            Professions.Add("сварщик");
            Professions.Add("священнослужитель");
            Professions.Add("секретарь");
            Professions.Add("сексолог");
            Professions.Add("сестра");
            Professions.Add("складом");
            Professions.Add("скотник");
            Professions.Add("скульптор");
            Professions.Add("следователь");
            Professions.Add("слесарь");
            Professions.Add("сметчик");
            Professions.Add("снабженец");
            Professions.Add("социолог");
            Professions.Add("специалист");
            Professions.Add("спичрайтер");
            Professions.Add("спортивный");
            Professions.Add("спортсмен");
            Professions.Add("стажер");
            Professions.Add("сталевар");
            Professions.Add("станочник");
            Professions.Add("статистик");
            Professions.Add("стенографистка");
            Professions.Add("стилист");
            Professions.Add("столяр");
            Professions.Add("стоматолог");
            Professions.Add("стрелочник");
            Professions.Add("строитель");
            Professions.Add("стюардесса");
            Professions.Add("судья");
            Professions.Add("супервайзер");
            Professions.Add("сурдопедагог");
            Professions.Add("сценарист");
            Professions.Add("таксист");
            Professions.Add("танцор");
            Professions.Add("татуировщик");
            Professions.Add("телеграфист");
            Professions.Add("тележурналист");
            Professions.Add("телохранитель");
            Professions.Add("теолог");
            Professions.Add("терапевт");
            Professions.Add("тестировщик");
            Professions.Add("техник");
            Professions.Add("технический");
            Professions.Add("технолог");
            Professions.Add("типограф");
            Professions.Add("тифлопедагог");
            Professions.Add("товаровед");
            Professions.Add("токарь");
            Professions.Add("токсиколог");
            Professions.Add("травматолог");
            Professions.Add("тракторист");
            Professions.Add("трейдер");
            Professions.Add("тренер");
            Professions.Add("уборщица");
            Professions.Add("упаковщик");
            Professions.Add("управляющий");
            Professions.Add("уролог");
            Professions.Add("учитель");
            Professions.Add("фальцовщик");
            Professions.Add("фармацевт");
            Professions.Add("фельдшер");
            Professions.Add("фермер");
            Professions.Add("физик");
            Professions.Add("философ");
            Professions.Add("финансист");
            Professions.Add("флорист");
            Professions.Add("фотограф");
            Professions.Add("фотомодель");
            Professions.Add("фрезеровщик");
            Professions.Add("химик");
            Professions.Add("хирург");
            Professions.Add("холодильщик");
            Professions.Add("хореограф");
            Professions.Add("художник");
            Professions.Add("цветочница");
            Professions.Add("шахтер");
            Professions.Add("швея");
            Professions.Add("шлифовщик");
            Professions.Add("штукатур");
            Professions.Add("штурман");
            Professions.Add("эколог");
            Professions.Add("экономист");
            Professions.Add("экспедитор");
            Professions.Add("электрик");
            Professions.Add("электромонтажник");
            Professions.Add("эндокринолог");
            Professions.Add("энергетик");
            Professions.Add("этнограф");
            Professions.Add("ювелир");
            Professions.Add("юрист");
            

            // Sorted like the other lists, though no method in this class binary-searches
            // Professions.
            Professions.Sort();


            // Written as verbatim strings so that the backslash reaches the regular-expression
            // engine unchanged as \b. In .NET regular expressions, \b is the boundary between a
            // word character and a non-word character, and Cyrillic letters count as word
            // characters. ООО inside a longer run of letters therefore does not match.
            CompanyPrefix.Add(@"\bООО\b");
            CompanyPrefix.Add(@"\bОАО\b");
            CompanyPrefix.Add(@"\bЗАО\b");
            CompanyPrefix.Add(@"\bНКО\b");
            CompanyPrefix.Add(@"\bТСЖ\b");
            CompanyPrefix.Add(@"\bОП\b");
            CompanyPrefix.Add(@"\bИП\b");
            // Has \b only at the start, so the pattern matches any word that begins with компани:
            // компания, компании and компанией all match.
            CompanyPrefix.Add(@"\bкомпани");
            CompanyPrefix.Add(@"\bагенств");
            CompanyPrefix.Add(@"\bагентств");
            // Sorting changes only the order of the patterns. Nothing in this class searches this
            // list, so the order has no effect here.
            CompanyPrefix.Sort();

            // The empty ending lets a word that equals its stem pass, such as Иван against the
            // entry Иван or директор against директор in isSameSubject.
            WordsEndings.Add("");
            // Single-letter endings such as а, у and е complete most stems: Анн with а, Иван with
            // у, Ольг with е.
            WordsEndings.Add("а");
            WordsEndings.Add("у");
            // Two-letter endings such as ом, ем, ей and ой are the longest here. A word with one
            // of them can sort after a different entry that shares its stem, which is why isName
            // may cut up to two letters from its search key.
            WordsEndings.Add("ом");
            WordsEndings.Add("е");
            WordsEndings.Add("й");
            WordsEndings.Add("я");
            WordsEndings.Add("ю");
            WordsEndings.Add("ем");
            WordsEndings.Add("ей");
            WordsEndings.Add("и");
            // The soft sign as an ending completes stems such as Игор (Игорь) and Любов (Любовь).
            WordsEndings.Add("ь");
            WordsEndings.Add("ы");
            WordsEndings.Add("ой");
            // Required by BinarySearch in all three methods. The entries are in lower case, and
            // every search of this list ignores case, so only the letters of an ending matter
            // here.
            WordsEndings.Sort();
        }

        /// <summary>
        /// Cравнение строки с инфинитивом с учётом окончаний
        /// </summary>
        public static bool isSameSubject(string subject, string infinitive)
        {
            // Compares the start of subject with infinitive through String.StartsWith, which is
            // culture-sensitive and case-sensitive: директора starts with директор, but Директора
            // does not. A null subject throws NullReferenceException, and a null infinitive throws
            // ArgumentNullException.
            if (!subject.StartsWith(infinitive))
                return false;

            // Everything after the infinitive is the ending to check. With subject директором and
            // infinitive директор, the remainder is ом, which is in WordsEndings, so the method
            // returns true. For директорат the remainder ат is not in the list, so it returns
            // false. When subject equals infinitive, the remainder is empty and matches the empty
            // ending.
            string wordEnd = subject.Substring(infinitive.Length);
            // The lookup ignores case, and only a remainder equal to one whole listed ending
            // counts as a match.
            if (WordsEndings.BinarySearch(wordEnd, StringComparer.CurrentCultureIgnoreCase) >= 0)
                return true;

            return false;
        }

        /// <summary>
        /// Проверка соотвествия строки имени
        /// </summary>
        /// <param name="nameCandidate">Строка</param>
        /// <param name="recursionDepth">Число рекурсий</param>
        public static bool isName(string nameCandidate, int recursionDepth = 0)
        {
            // Rejects only the empty string. A null candidate passes this test and then throws
            // NullReferenceException at the Replace call below.
            if (nameCandidate == "")
                return false;

            // Stops the recursion after three tries, at depths 0, 1 and 2, which cut none, one and
            // two letters from the search key. Two letters matches the length of the longest
            // endings.
            if (recursionDepth > 2)
                return false;

            // Ignores case. It serves both the name search and the ending search below.
            StringComparer comparer = StringComparer.CurrentCultureIgnoreCase;

            // Runs only on the first call, since the recursive calls receive the string already
            // converted. Only lower-case ё is replaced; an upper-case Ё is left as it is.
            if (recursionDepth == 0)
                nameCandidate = nameCandidate.Replace('ё', 'е');

            // Searches for the candidate minus its last recursionDepth letters. For Иваном the key
            // is Иваном at depth 0, Ивано at depth 1 and Иван at depth 2. The result is the index
            // of an exact match, or the bitwise complement of the index of the first entry that
            // sorts after the key.
            int posName = Names.BinarySearch(nameCandidate.Substring(0, nameCandidate.Length - recursionDepth), comparer);
            string foundName;

            // Exact match: the key itself is a stored stem, as happens for Иван at depth 2.
            if (posName >= 0)
                foundName = Names[posName];
            else
            {
                // An insertion point of 0 means the key sorts before every entry, so there is no
                // stem to try. Shorter keys are prefixes of this one and sort no later, so
                // retrying cannot change that, and the method returns false at once. For example,
                // Аарон sorts before Абрам, the first entry.
                if (~posName == 0)
                    return false;
                // Otherwise takes the entry just before the insertion point, which is the largest
                // stem that sorts before the key. A stem sorts before every longer word that
                // begins with it, so for an inflected form this is often its own stem, as Алексе
                // is for Алексея. It can also be another entry that sorts in between, as Иванн is
                // for Иваном.
                foundName = Names[~posName - 1];
            }

            // The prefix test uses the whole candidate, not the shortened key, so the letters cut
            // off for the search must still form a valid ending. StartsWith is case-sensitive, so
            // the candidate needs the list's capitalisation: a capital first letter and the rest
            // in lower case. иваном, for instance, fails on every try.
            if (nameCandidate.StartsWith(foundName))
            {
                // The remainder after the stem: я for Илья matched against Иль, and ом for Иваном
                // matched against Иван.
                string wordEnd = nameCandidate.Substring(foundName.Length);
                // Accepts the word only when the whole remainder is one listed ending. Анатолиев
                // against the stem Анатоли leaves ев and fails.
                if (WordsEndings.BinarySearch(wordEnd, comparer) >= 0)
                    return true;
            }

            // Tries again with one more letter cut from the search key. Trace for Иваном: depth 0
            // finds Иванн as the neighbour and the prefix test fails; depth 1 searches Ивано and
            // again finds Иванн; depth 2 searches Иван, hits it exactly, and the remainder ом is
            // an ending, so the result is true. After depth 2, the check at the top returns false.
            return isName(nameCandidate, recursionDepth + 1);
        }


        /// <summary>
        /// Проверка соотвествия строки отчеству
        /// </summary>
        /// <param name="nameCandidate">Строка</param>
        public static bool isParentName(string nameCandidate)
        {
            // Used only for the ending lookup below; the patronymic search itself passes no
            // comparer.
            StringComparer comparer = StringComparer.CurrentCultureIgnoreCase;

            // Rejects the empty string. A null candidate passes this test and throws
            // NullReferenceException at the Replace call.
            if (nameCandidate == "")
                return false;

            // Folds lower-case ё to е so that spellings with ё compare against the е-spelt
            // entries; Семёнович becomes Семенович.
            nameCandidate = nameCandidate.Replace('ё', 'е');

            // Searches with the list's default comparer, which is culture-sensitive and
            // case-sensitive and matches the comparer Sort used. Ивановичем lies between Иванович
            // and Ивановн in sort order, because after the shared Иванов the letter и sorts before
            // н.
            int posParent = ParentNames.BinarySearch(nameCandidate);
            string foundParent;

            // Exact match: a stored form such as Иванович or Ильич was passed as it is.
            if (posParent >= 0)
                foundParent = ParentNames[posParent];
            else
            {
                // The candidate sorts before the first entry, so no stem can be its prefix. Unlike
                // isName, nothing is retried.
                if (~posParent == 0)
                    return false;
                // Takes the nearest entry that sorts before the candidate: Ивановн for Ивановна,
                // and Иванович for Ивановичем.
                foundParent = ParentNames[~posParent - 1];
            }

            // A case-sensitive prefix test on the candidate after the ё replacement. иванович
            // therefore fails, even though it differs from an entry only in case.
            if (nameCandidate.StartsWith(foundParent))
            {
                // The remainder after the stem: а for Ивановна, ем for Ивановичем, and empty for
                // an exact match.
                string wordEnd = nameCandidate.Substring(foundParent.Length);
                // Looks up the remainder without regard to case. It must be exactly one listed
                // ending.
                if (WordsEndings.BinarySearch(wordEnd, comparer) >= 0)
                    return true;
            }

            // Reached when the neighbour is not a prefix or the remainder is not an ending. There
            // is a single search here, with none of the shortened retries isName makes, so the
            // answer depends only on the one entry just before the candidate.
            return false;
        }
    }

}
