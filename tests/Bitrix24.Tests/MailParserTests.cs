/*
 * Checks how MailParser picks contact details out of mail bodies. It finds a name, phone, job and
 * organisation near an address and gives them back through GetDataByEmail. It skips quoted lines
 * starting with ">", folds phone numbers by their digits, and answers lookups made with
 * lower-cased addresses. The order used throughout is ParseMail with body, sender address, sender
 * display name and subject, then AddFromToEntry for header addresses, then GetDataByEmail. Each
 * test builds its own parser and needs no add-in.
 */
using System;
using OutlookContactsParser;
using Xunit;

namespace Bitrix24.Tests
{
    public class MailParserTests
    {
        const string Sender = "s.smirnov@vektor.example";

        /// <summary>
        /// Builds a reply with a greeting, a signature block (name, job, organisation, phone,
        /// address) and then a quoted original carrying another person's phone and company; two
        /// tests use it.
        /// </summary>
        static MailParser ParseReply()
        {
            string body =
                "Добрый день, Анна!\r\n" +
                "\r\n" +
                "Спасибо, счёт получили, оплатим до пятницы.\r\n" +
                "\r\n" +
                "С уважением,\r\n" +
                "Сергей Смирнов\r\n" +
                "Менеджер по продажам\r\n" +
                "ООО \"Вектор\"\r\n" +
                "тел. +7 (383) 228-99-73\r\n" +
                Sender + "\r\n" +
                "\r\n" +
                "> Сергей, добрый день!\r\n" +
                "> Направляем счёт на оплату.\r\n" +
                "> Анна Иванова, бухгалтер, ООО \"Ромашка\", тел. 8 (495) 765-43-21\r\n";
            var parser = new MailParser();
            parser.ParseMail(body, Sender, "Сергей Смирнов", "Re: Поставка оборудования");
            // Registers the sender as a header address after the body has been parsed.
            parser.AddFromToEntry(Sender, "Сергей Смирнов");
            return parser;
        }

        [Fact]
        public void ReplyGivesTheSendersDetailsFromTheSignature()
        {
            ContactDataAMOCRMNew contact = ParseReply().GetDataByEmail(Sender);

            Assert.Equal("Сергей Смирнов", contact.Name);
            Assert.Equal("+7 (383) 228-99-73", contact.Phone);
            Assert.Equal("Менеджер по продажам", contact.Job);
            Assert.Equal("ООО \"Вектор\"", contact.Organization);
            // A parsed contact starts out not ignored.
            Assert.False(contact.IsIgnored);
        }

        [Fact]
        public void AnotherPersonInTheBodyKeepsTheirOwnDetails()
        {
            // Another person's name, phone and address share one line above the sender's
            // signature, so the parser has to keep each person's details apart.
            string body =
                "Добрый день!\n" +
                "По оплате обращайтесь к нашему бухгалтеру:\n" +
                "Анна Иванова, тел. 8 (495) 765-43-21, anna.ivanova@romashka.example\n" +
                "\n" +
                "С уважением,\n" +
                "Сергей Смирнов\n" +
                "тел. +7 (383) 228-99-73\n" +
                Sender + "\n";
            var parser = new MailParser();
            parser.ParseMail(body, Sender, "Сергей Смирнов", "Оплата");

            ContactDataAMOCRMNew anna = parser.GetDataByEmail("anna.ivanova@romashka.example");
            ContactDataAMOCRMNew sender = parser.GetDataByEmail(Sender);

            // The sender's name outscores hers, so her name is offered but not guessed.
            Assert.Equal("", anna.Name);
            Assert.Contains("Анна Иванова", anna.Names);
            // Her phone still goes to her, being the one on her own line.
            Assert.Equal("8 (495) 765-43-21", anna.Phone);
            Assert.Equal("Сергей Смирнов", sender.Name);
            Assert.Equal("+7 (383) 228-99-73", sender.Phone);
        }

        [Fact]
        public void JobCutByANameKeepsItsProfession()
        {
            string sender = "sm@v.example";
            var parser = new MailParser();
            // Name and job share the sign-off line, and the job must survive being cut off by the
            // name before it.
            parser.ParseMail("Спасибо.\nС уважением Сергей Смирнов менеджер\nтел 228-99-73\n" + sender, sender, "Сергей Смирнов", "Счёт");
            parser.AddFromToEntry(sender, "Сергей Смирнов");

            Assert.Equal("менеджер", parser.GetDataByEmail(sender).Job);
        }

        [Fact]
        public void SurnameWithInitialsIsAName()
        {
            var parser = new MailParser();
            // The display name is just the address, so the header gives no name and the surname
            // with initials must come from the body.
            parser.ParseMail("Спасибо.\nСмирнов С. В.\nsm@v.example\n", "sm@v.example", "sm@v.example", "Счёт");

            Assert.Contains("Смирнов", parser.GetDataByEmail("sm@v.example").Names[0]);
        }

        [Fact]
        public void NameSpeltWithYoIsAName()
        {
            // Both the ё spelling and the е spelling count as names.
            Assert.True(NamesDictionary.isName("Алёна"));
            Assert.True(NamesDictionary.isName("Алена"));
        }

        /// <summary>
        /// Outlook may give the sender's address in capitals; the pane looks it up lower-cased.
        /// </summary>
        [Fact]
        public void SenderInCapitalsAndNotInTheBodyGetsTheBodysDetails()
        {
            var parser = new MailParser();
            // The header address is in mixed case and absent from the body, yet the body's phone
            // must still attach to it.
            parser.ParseMail("Спасибо.\nС уважением,\nСергей Смирнов\nтел. +7 (383) 228-99-73\n", "S.Smirnov@Vektor.example", "Сергей Смирнов", "Счёт");
            parser.AddFromToEntry("S.Smirnov@Vektor.example", "Сергей Смирнов");

            Assert.Equal("+7 (383) 228-99-73", parser.GetDataByEmail("s.smirnov@vektor.example").Phone);
        }

        [Fact]
        public void QuotedBlockOfAReplyIsLeftOut()
        {
            MailParser parser = ParseReply();

            // The quoted phone 8 (495) 765-43-21 would shorten to digits ending in 7654321, so no
            // stored phone may end that way.
            Assert.DoesNotContain(parser.phones.Values, phone => phone.shortphone.EndsWith("7654321"));
            Assert.DoesNotContain(parser.organizations, organization => organization.value.Contains("Ромашка"));
        }

        [Fact]
        public void NumberAndItsLongerFormFoldIntoOne()
        {
            var parser = new MailParser();
            // For example, "228-99-73" and "+7 (383) 228-99-73" fold into a single entry keyed by
            // the longer form's digits, 73832289973, which records both places the number appears.
            parser.ParseMail("Звоните: 228-99-73, а из другого города +7 (383) 228-99-73.\n", "a@b.example", "a@b.example", "Звонок");

            Assert.Single(parser.phones);
            Assert.True(parser.phones.ContainsKey("73832289973"));
            Assert.Equal(2, parser.phones["73832289973"].positions.locations.Count);
        }

        [Fact]
        public void AddressNotInTheBodyTakesTheNameFromItsDisplayName()
        {
            var parser = new MailParser();
            parser.ParseMail("Коллеги, привет.\n", "boss@romashka.example", "boss@romashka.example", "Планы");
            // A header address that is not in the body takes its name from the display name, and
            // its Email is given back lower-cased.
            parser.AddFromToEntry("Olga.Orlova@Romashka.example", "Ольга Орлова");

            ContactDataAMOCRMNew contact = parser.GetDataByEmail("olga.orlova@romashka.example");

            Assert.Equal("Ольга Орлова", contact.Name);
            Assert.Equal("olga.orlova@romashka.example", contact.Email);
        }

        /// <summary>
        /// The list is empty: Mono's DependencyObject.Equals throws, so a list holding contacts
        /// cannot be searched here.
        /// </summary>
        [Fact]
        public void IgnoredAddressIsMarkedIgnored()
        {
            // A unique address, so that no earlier run can have marked it.
            string address = "ignored-" + Guid.NewGuid().ToString("N") + "@spam.example";
            var parser = new MailParser();
            parser.ParseMail("Выгодное предложение.\n", address, address, "Реклама");
            parser.AddFromToEntry(address, address);
            var contacts = new CoreSystem.Collections.DispatchedObservableCollection<ContactDataAMOCRMBase>();
            ContactDataAMOCRMNew contact = parser.GetDataByEmail(address);

            new IgnoreContactCommand() { Contacts = contacts }.Execute(contact);

            Assert.True(contact.IsIgnored);
            // A fresh lookup also reports the address as ignored, so the mark outlives the contact
            // object, while a different address stays unmarked.
            Assert.True(parser.GetDataByEmail(address).IsIgnored);
            Assert.False(parser.GetDataByEmail("other-" + address).IsIgnored);
        }
    }
}
