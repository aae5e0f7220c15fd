/*
 * Extracts contact details from one mail body and hands them out per address. ParseMail cleans the
 * body and, for "Re:" subjects, drops quoted reply text and a forwarded header block. It then
 * finds email, phone, name, job and organization candidates with their character spans and scores
 * each by how close it sits to the other kinds. Each non-name candidate is asked to FindOwner
 * among the names, and bonuses come from the sender address and display name. GetDataByEmail reads
 * the fields ParseMail rebuilt and ranks them for one address. AddFromToEntry needs ParseMail to
 * have run first, because ParseMail creates FromToEntry only at its end and replaces it on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace OutlookContactsParser
{
    /// <summary>
    /// Holds the results of the last ParseMail call; every position stored in the candidates
    /// indexes the cleaned body, not the text passed in.
    /// </summary>
    public class MailParser
    {
        /// <summary>
        /// Organization candidates in the order their prefix matches were found; null until
        /// ParseMail runs.
        /// </summary>
        public List<OrganizationBodyCandidate> organizations;
        public List<JobsBodyCandidate> jobs;
        /// <summary>
        /// Keyed by PhoneBodyCandidate.shortphone, so differently formatted writings of one number
        /// share a candidate.
        /// </summary>
        public Dictionary<string, PhoneBodyCandidate> phones;
        /// <summary>
        /// Keyed by the lower-cased address; the candidate keeps the spelling of its first
        /// occurrence.
        /// </summary>
        public Dictionary<string, EmailBodyCandidate> emails;
        public NameBodyCandidatesList names;
        /// <summary>
        /// Maps a lower-cased address to its From/To description; filled by AddFromToEntry and read
        /// only by GetDataByEmail's fallback.
        /// </summary>
        private Dictionary<string, string> FromToEntry;
 

        /// <summary>
        /// Runs all extraction steps in a fixed order: later steps read spans from earlier ones
        /// (organizations check job spans, scoring reads every kind), and the sender bonuses come
        /// last so they add to proximity scores.
        /// </summary>
        public void ParseMail(string Body, string senderMail, string senderName, string subject)
        {
            // With "\r" gone, "\n" is the only line break, which the line-based patterns below
            // rely on.
            Body = Body.Replace("\r", "");
            // Every other whitespace character, such as a tab or non-breaking space, becomes a
            // plain space so the space-based splits and "[ -]" parts of the phone patterns see it.
            // The length stays the same, so no index shifts.
            char[] chars = Body.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Char.IsWhiteSpace(chars[i]) && chars[i] != '\n')
                {
                    chars[i] = ' ';
                }
            }
            Body = new string(chars);
            
            // Case-insensitive, so "RE:" and "re:" also count.
            if ((subject != null && subject.StartsWith("Re:",true,CultureInfo.CurrentCulture)))
            {
                // Matches only when the body holds exactly one contiguous run of lines starting
                // with '>', because neither the "begin" nor the "end" lines may start with '>'.
                // For example, "Thanks\n> old\n> text\nIvan\n" becomes "Thanks\nIvan\n".
                Match match = Regex.Match(Body, "^(?<begin>(([^>\\n].*|)\\n)*)(?<old>(>.*\\n)+)(?<end>(([^>\\n].*|)\\n)*)$");
                if (match.Success)
                {
                    Body = match.Groups["begin"].Value + match.Groups["end"].Value;
                }

                // The lazy "begin" group makes this find the first block of consecutive "Word:"
                // lines that ends in a blank line.
                Match matchheaders = Regex.Match(Body, "^(?<begin>(.*\\n)*?)(?<headers>(\\w+ *:.*\\n)+\\r?\\n)");
                if (matchheaders.Success)
                {
                    // The block counts as a quoted mail header only if it has From, To and Subject
                    // lines, or their Russian counterparts. In that case, everything from the
                    // block onward is dropped.
                    if ((Regex.Match(matchheaders.Groups["headers"].Value, @"^From\b", RegexOptions.IgnoreCase | RegexOptions.Multiline).Success
                        && Regex.Match(matchheaders.Groups["headers"].Value, @"^To\b", RegexOptions.IgnoreCase | RegexOptions.Multiline).Success
                        && Regex.Match(matchheaders.Groups["headers"].Value, @"^Subject\b", RegexOptions.IgnoreCase | RegexOptions.Multiline).Success) ||
                        (Regex.Match(matchheaders.Groups["headers"].Value, @"^От\b", RegexOptions.IgnoreCase | RegexOptions.Multiline).Success
                        && Regex.Match(matchheaders.Groups["headers"].Value, @"^Кому\b", RegexOptions.IgnoreCase | RegexOptions.Multiline).Success
                        && Regex.Match(matchheaders.Groups["headers"].Value, @"^Тема\b", RegexOptions.IgnoreCase | RegexOptions.Multiline).Success))
                    {
                        Body = matchheaders.Groups["begin"].Value;
                    }

                }
            }

            emails = new Dictionary<string, EmailBodyCandidate>();
            // Needs a '@' and at least one dot in the domain part. The lookbehind refuses a match
            // that starts right after a backslash.
            Regex EmailExtractor = new Regex("(?<!\\\\)[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+\\.[a-zA-Z0-9-.]+");
            foreach (Match match in EmailExtractor.Matches(Body))
            {
                string str = match.Value;
                string strlow = str.ToLower();
                if (!emails.ContainsKey(strlow))
                {
                    emails.Add(strlow, new EmailBodyCandidate(str));
                }
                // Each occurrence adds its [start, end) span, which the proximity scoring below
                // measures from.
                emails[strlow].positions.Add(match.Index, match.Index + match.Length);
                // The comparison is exact and case-sensitive and runs once per occurrence, so an
                // address written twice gains 200.
                if (str == senderMail)
                {
                    emails[strlow].score += 100;
                }
            }
            // Addresses found inside the display name get no positions. Their proximity distances
            // stay at the start value of 50, so proximity adds 0 to their score.
            if (senderName != null)
            {
                foreach (Match match in EmailExtractor.Matches(senderName))
                {
                    string str = match.Value;
                    string strlow = str.ToLower();
                    if (!emails.ContainsKey(strlow))
                    {
                        emails.Add(strlow, new EmailBodyCandidate(str));
                    }
                    if (str == senderMail)
                    {
                        emails[strlow].score += 100;
                    }
                }
            }

            phones = new Dictionary<string,PhoneBodyCandidate>();
            List<Regex> phoneExtractor = new List<Regex>();
            // Numbers with a bracketed 3 to 5 digit code, an optional leading prefix, then 4 to 7
            // digits with single spaces or hyphens between them. The leading "(?:^|\W)" eats one
            // character, so group 1 carries the number and its true index.
            phoneExtractor.Add(new Regex("(?:^|\\W)((?:\\+?\\d+[ -]*)?\\([ -]*\\d{3,5}[ -]*\\)[ -]*\\d(?:[ -]?\\d){2,5}\\d)(?=$|\\W)"));
            // Bare digit runs of 5 to 11 digits, for example "228-99-73" with 7. This also matches
            // the tail of a bracketed number, which the suffix cleanup below folds back.
            phoneExtractor.Add(new Regex("(?:^|\\W)((?:\\+?\\d+[ -]*)?\\d(?:[ -]?\\d){3,9}\\d)(?=$|\\W)"));
            
            List<Regex> nonPhonePatterns = new List<Regex>();
            // Spans that must not be read as phone numbers: URLs, ICQ numbers, and "20xx hh:mm"
            // style timestamps.
            nonPhonePatterns.Add(new Regex("[a-zA-Z]+://([a-zA-Z0-9-]+\\.)+[a-zA-Z]+(/\\w+)*"));
            nonPhonePatterns.Add(new Regex("ICQ *:? *[0-9- ]+", RegexOptions.IgnoreCase));
            nonPhonePatterns.Add(new Regex("[ -]*20\\d\\d +[12]?\\d:\\d\\d([ :]|$)"));

            LocationList nonPhoneSpans = new LocationList();
            foreach (Regex regexp in nonPhonePatterns)
            {
                foreach (Match match in  regexp.Matches(Body) )
                {
                    nonPhoneSpans.Add(match.Index,match.Index + match.Length );
                }
            }


            foreach (Regex regexp in phoneExtractor)
            {
                foreach (Match match in regexp.Matches(Body))
                {
                    bool insideNonPhoneSpan = false;
                    foreach (Tuple<int, int> span in nonPhoneSpans.locations)
                    {
                        // A phone match is dropped only when it lies wholly inside one excluded
                        // span; a partial overlap keeps it.
                        if (match.Groups[1].Index >= span.Item1 && match.Groups[1].Index + match.Groups[1].Length <= span.Item2)    
                        {
                            insideNonPhoneSpan = true;
                            break;
                        }
                    }
                    if (insideNonPhoneSpan)
                    {
                        continue;
                    }

                    // Later matches with the same shortphone only add positions, so the first
                    // formatting seen is the one kept.
                    PhoneBodyCandidate newphone = new PhoneBodyCandidate(match.Groups[1].Value);
                    if (!phones.ContainsKey(newphone.shortphone) )
                    {
                        phones.Add(newphone.shortphone, newphone);
                    }
                    phones[newphone.shortphone].positions.Add(match.Groups[1].Index, match.Groups[1].Index + match.Groups[1].Length);   
                }
            }


            //clean up same phone number candidates (if 228-99-73 and (383) 228-99-73 are folding, remove former
            List<string> phoneNumbersInEntire = phones.Keys.ToList();
            // Iterates a snapshot of the keys so entries can be removed from the dictionary inside
            // the loop. The ContainsKey test skips longer keys that were already removed.
            foreach (string phonenumber in phoneNumbersInEntire)
            {
                bool isSuffixOfLonger = false;
                foreach (string otherphonenumber in phoneNumbersInEntire)
                {
                    if (phonenumber != otherphonenumber && otherphonenumber.EndsWith(phonenumber) && phones.ContainsKey(otherphonenumber))
                    {
                        isSuffixOfLonger = true;
                        // Spans of the shorter number that already lie inside a span of the longer
                        // one are the same text, for example "228-99-73" within "(383) 228-99-73".
                        // Only separate mentions are moved over.
                        foreach (Tuple<int, int> span in phones[phonenumber].positions)
                        {
                            bool alreadyCovered = false;
                            foreach (Tuple<int, int> otherPositions in phones[otherphonenumber].positions)
                            {
                                if ((span.Item1 >= otherPositions.Item1) && (span.Item2 <= otherPositions.Item2))
                                {
                                    alreadyCovered = true;
                                }
                            }
                            if (!alreadyCovered)
                            {
                                phones[otherphonenumber].positions.Add(span.Item1, span.Item2);
                            }
                        }
                    }
                }
                if (isSuffixOfLonger)
                {
                    phones.Remove(phonenumber);
                }
            }



            //extracting names
            string regexpname = "([][!\"#$%&'()*+,./:;<=>?@\\^`{|}~\\\\\n])| ";
            names = new NameBodyCandidatesList();
            int tokenOffset=0;
            int prevTokenOffset=0;
            string[] tokens = Regex.Split(Body, regexpname);
            for (int i = 0; i < tokens.Length; i++)
            {
                prevTokenOffset = tokenOffset;
                // Searching from the previous position keeps offsets in text order even when a
                // token repeats. prevTokenOffset keeps the offset of the token to the left for
                // a left-joined name.
                tokenOffset = Body.IndexOf(tokens[i],tokenOffset);
 
                // The token is treated as a first name when NamesDictionary.isName accepts it. A
                // following patronymic moves the right-hand surname search one token further.
                if (NamesDictionary.isName(tokens[i], 0))
                {
                    //searching for "Something Pol" condition`
                    bool surnameFound = false;
                    

                    int patronymicOffset = 0;
                    if ((i < tokens.Length - 1) && (NamesDictionary.isParentName(tokens[i + 1])))
                    {
                        patronymicOffset = 1;
                    }

                    //searching for left junction
                    if (i > 0)
                    {
                        string leftCond = tokens[i - 1];
                        // The neighbour qualifies as a surname only if it is at least two
                        // characters long, starts upper-case and continues lower-case. This rules
                        // out punctuation and empty tokens.
                        if ((leftCond.Length >= 2) && (Char.IsUpper(leftCond[0])) && (Char.IsLower(leftCond[1])))
                        {
                            surnameFound = true;
                            // The span starts at the surname, using prevTokenOffset. When both
                            // neighbours qualify, two candidates are added for one first name.
                            names.Add(tokens[i], tokens[i - 1], (patronymicOffset == 1) ? tokens[i + 1] : "", prevTokenOffset);
                        }
                    }

                    // The bounds check keeps i + 1 + patronymicOffset inside the token array.
                    if (i < tokens.Length - 1 - patronymicOffset)
                    {
                        string rightCond = tokens[i + 1 + patronymicOffset];
                        if ((rightCond.Length >= 2) && (Char.IsUpper(rightCond[0])) && (Char.IsLower(rightCond[1])))
                        {
                            surnameFound = true;
                            names.Add(tokens[i], rightCond, (patronymicOffset == 1) ? tokens[i + 1] : "", tokenOffset);
                        }
                    }

                    // With no surname on either side, the first name is stored alone, still with a
                    // patronymic if one was found.
                    if (!surnameFound)
                    {
                        names.Add(tokens[i], "", (patronymicOffset == 1) ? tokens[i + 1] : "", tokenOffset);
                    }
                }

            }
            //extract last name + initials case
            foreach (Match nameExtractMatch in Regex.Matches(Body, "([A-Я][а-я]+) +([А-Я])\\. *([А-Я])\\."))
            {
                // For a "Surname I. O." match, the two initials go into the same argument slots as
                // first name and patronymic above, and the span starts at the surname.
                names.Add(nameExtractMatch.Groups[2].Value, nameExtractMatch.Groups[1].Value, nameExtractMatch.Groups[3].Value, nameExtractMatch.Index);
            }
            

            //extracting job
            jobs = new List<JobsBodyCandidate>();
            // Same split as for names plus '-', so each part of a hyphenated word is looked up on
            // its own.
            string regexpjob = "([][!\"#$%&'()*+,./:;<=>?@\\^`{|}~\\\\\\n-])| ";
            string[] jobTokens = Regex.Split(Body, regexpjob);
            tokenOffset = 0;
            for (int i = 0; i < jobTokens.Length; i++)
            {
                tokenOffset = Body.IndexOf(jobTokens[i], tokenOffset);
                // The Professions list must be sorted to match the comparer. On an exact match
                // BinarySearch returns an index of 0 or more, so the complement is negative. On a
                // miss the complement is the insertion point, and the entry just before it is the
                // nearest smaller profession.
                int profIndx = ~NamesDictionary.Professions.BinarySearch(jobTokens[i],new CaseInsensitiveComparer());
                string profstring = (profIndx > 0) ? NamesDictionary.Professions[profIndx - 1] : null;
                // Accepts an exact match, or a token equal to the preceding entry. A token such as
                // "менеджера" after "менеджер" fails the length test. A miss that would insert at
                // index 0 gives profIndx 0 and is skipped.
                if ((profIndx < 0) || (profIndx > 0 && jobTokens[i].StartsWith(profstring, StringComparison.CurrentCultureIgnoreCase) && (jobTokens[i].Length == profstring.Length || jobTokens[i][profstring.Length] == '-')))
                {
                    int leftindx = (tokenOffset > 100) ? tokenOffset - 100 : 0;
                    // Reverses up to 100 characters to the left of the token so a left-anchored
                    // regex can walk backwards from it.
                    string addstring = new string(Body.Substring(leftindx, tokenOffset - leftindx).Reverse().ToArray());
                    // Collects, right to left, the separator-plus-word pairs directly before the
                    // token, each word at least two characters. It stops at punctuation, a newline
                    // or a one-letter word.
                    addstring = new string(Regex.Match(addstring, "^([ \\-]+\\w\\w+)*").Value.Reverse().ToArray());
                    leftindx = tokenOffset - addstring.Length;
                    // Adds the token and the words that follow it on the same line, joined by
                    // spaces or hyphens. For example, "главный инженер проекта" comes out whole
                    // when the token is "инженер".
                    addstring = addstring + Regex.Match(Body.Substring(tokenOffset), @"^\w+([ \-]*\w+)*").Value;

                    jobs.Add(new JobsBodyCandidate(leftindx, addstring, tokenOffset));
                }
            }


            //extracting organization
            organizations = new List<OrganizationBodyCandidate>();
            foreach (string orgprefix in NamesDictionary.CompanyPrefix)
            {
                // Each CompanyPrefix entry is used as a case-insensitive regex pattern.
                foreach (Match orgprefixmatch in Regex.Matches(Body, orgprefix,RegexOptions.IgnoreCase))
                {
                    //if capital
                    bool isCapitalized = Char.IsUpper(orgprefix[orgprefix.Length - 3]) || Regex.Match(Body.Substring(orgprefixmatch.Index, Body.Length - orgprefixmatch.Index), "^\\w+[ \"«':“]+[А-Я0-9A-Z]").Success;
                    if (isCapitalized)
                    {
                        int leftindx = (orgprefixmatch.Index > 100) ? orgprefixmatch.Index - 100 : 0;
                        string addstring = new string(Body.Substring(leftindx, orgprefixmatch.Index - leftindx).Reverse().ToArray());
                        // In the reversed text, group 1 is the word glued directly to the prefix,
                        // which is empty when a space precedes it. The whole match then reaches
                        // further left over words, spaces and hyphens up to punctuation or a line
                        // break.
                        Match addprefix = Regex.Match(addstring, "^((\\w-?)*)([ -]|\\w)*");
                        addstring = new string(addprefix.Value.Reverse().ToArray());
                        leftindx = orgprefixmatch.Index - addprefix.Groups[1].Length;
                        // If a job span crosses the prefix or its glued word, the left extension
                        // shrinks to that glued word only, so the organization does not absorb a
                        // job title written before it.
                        foreach (JobsBodyCandidate job in jobs)
                        {
                            if (job.JobsCross(leftindx, orgprefixmatch.Index + orgprefixmatch.Length))
                            {
                                addstring = new string(addprefix.Groups[1].Value.Reverse().ToArray());
                            }
                        }
                        leftindx = orgprefixmatch.Index - addstring.Length;
                        // To the right, it takes words, spaces, colons and hyphens, then
                        // optionally one quoted name in straight, guillemet or curly quotes, for
                        // example "ООО «Ромашка-Плюс»".
                        addstring = addstring + Regex.Match(Body.Substring(orgprefixmatch.Index), "^(\\w|[ :-])*([\"«'“](\\w|[- ,.:\"'«»“”])+[\"»'”])?").Value;
                        organizations.Add(new OrganizationBodyCandidate(leftindx, addstring));
                    }
                }
            }



            //check if job or organization same contact as name or phone or email
            foreach (JobsBodyCandidate jobscandidate in jobs)
            {
                foreach (NameBodyCandidate namecandidate in names.inner)
                {
                    foreach (Tuple<int, int> pos in namecandidate.positions)
                    {
                        jobscandidate.JobsCross(pos);
                    }
                }
                foreach (PhoneBodyCandidate phonecandidate in phones.Values)
                {
                    foreach (Tuple<int, int> pos in phonecandidate.positions)
                    {
                        jobscandidate.JobsCross(pos);
                    }
                }
                foreach (EmailBodyCandidate emailcandidate in emails.Values)
                {
                    foreach (Tuple<int, int> pos in emailcandidate.positions)
                    {
                        jobscandidate.JobsCross(pos);
                    }
                }
            }

            //generate marking points list
            LocationList namepositions = new LocationList();
            foreach (NameBodyCandidate namecandidate in names.inner)
            {
                foreach (Tuple<int, int> pos in namecandidate.positions)
                {
                    namepositions.Add(pos.Item1, pos.Item2);
                }
            }

            LocationList emailpositions = new LocationList();
            foreach (EmailBodyCandidate emailcandidate in emails.Values)
            {
                foreach (Tuple<int, int> pos in emailcandidate.positions)
                {
                    emailpositions.Add(pos.Item1, pos.Item2);
                }
            }

            LocationList phonepositions = new LocationList();
            foreach (PhoneBodyCandidate phonecandidate in phones.Values)
            {
                foreach (Tuple<int, int> pos in phonecandidate.positions)
                {
                    phonepositions.Add(pos.Item1, pos.Item2);
                }
            }

            LocationList jobspositions = new LocationList();
            foreach (JobsBodyCandidate jobscandidate in jobs)
            {
                jobspositions.Add(jobscandidate.begin, jobscandidate.end);
            }

            LocationList organizationspositions = new LocationList();
            foreach (OrganizationBodyCandidate organizationscandidate in organizations)
            {
                organizationspositions.Add(organizationscandidate.begin, organizationscandidate.end);
            }

            LocationList phonemarkers = new LocationList();
            // Russian phone-label words and abbreviations; their spans later boost phones that
            // start close to a label.
            foreach (Match match in Regex.Matches(Body,"телефон|тел|мобильный|моб|раб|дом|\\bт\\b|\\bм\\b",RegexOptions.IgnoreCase))
            {
                phonemarkers.Add(match.Index, match.Index + match.Length);                
            }

            foreach (NameBodyCandidate namecandidate in names.inner)
            {
                // All four distances start at 50 and each FindNearest call gets the previous
                // result, so one value is carried across all positions of the candidate. If every
                // distance stays at 50 the bonus is 200 - 200 = 0; an email 10 characters away
                // with nothing else near gives 200 - (10 + 150) = 40.
                int distToEmail = 50;
                int distToJob = 50;
                int distToPhone = 50;
                int distToOrganization = 50;
                foreach (Tuple<int, int> pos in namecandidate.positions)
                {
                    distToEmail = emailpositions.FindNearest(pos, distToEmail);
                    distToJob = jobspositions.FindNearest(pos, distToJob);
                    distToPhone = phonepositions.FindNearest(pos, distToPhone);
                    distToOrganization = organizationspositions.FindNearest(pos, distToOrganization);
                }
                namecandidate.score += 200 - ((distToEmail + distToJob + distToOrganization + distToPhone));
            }
            foreach (EmailBodyCandidate emailcandidate in emails.Values)
            {
                int distToName = 50;
                int distToJob = 50;
                int distToPhone = 50;
                int distToOrganization = 50;
                foreach (Tuple<int, int> pos in emailcandidate.positions)
                {
                    distToName = namepositions.FindNearest(pos, distToName);
                    distToJob = jobspositions.FindNearest(pos, distToJob);
                    distToPhone = phonepositions.FindNearest(pos, distToPhone);
                    distToOrganization = organizationspositions.FindNearest(pos, distToOrganization);
                }
                emailcandidate.score += 200 - ((distToName + distToJob + distToPhone + distToOrganization));
            }
            foreach (PhoneBodyCandidate phonecandidate in phones.Values)
            {
                int distToName = 50;
                int distToJob = 50;
                int distToEmail = 50;
                int distToOrganization = 50;
                // The label distance starts at 10 and is measured from the phone's start only. The
                // bonus 10 * (10 - d) is 100 for a label touching the number and 0 when the
                // distance stays at 10.
                int distToPhoneLabel = 10;
                foreach (Tuple<int, int> pos in phonecandidate.positions)
                {
                    distToName = namepositions.FindNearest(pos, distToName);
                    distToJob = jobspositions.FindNearest(pos, distToJob);
                    distToEmail = emailpositions.FindNearest(pos, distToEmail);
                    distToOrganization = organizationspositions.FindNearest(pos, distToOrganization);
                    distToPhoneLabel = phonemarkers.FindNearest(pos.Item1, pos.Item1, distToPhoneLabel);
                }
                phonecandidate.score += 200 - ((distToEmail + distToJob + distToName + distToOrganization))+10*(10 - distToPhoneLabel);
            }
            foreach (JobsBodyCandidate jobscandidate in jobs)
            {
                int distToName = 50;
                int distToEmail = 50;
                int distToPhone = 50;
                int distToOrganization = 50;
                // Jobs and organizations have one span each, so the begin/end overload is called
                // once instead of per position.
                distToName = namepositions.FindNearest(jobscandidate.begin, jobscandidate.end, distToName);
                distToPhone = phonepositions.FindNearest(jobscandidate.begin, jobscandidate.end, distToPhone);
                distToEmail = emailpositions.FindNearest(jobscandidate.begin, jobscandidate.end, distToEmail);
                distToOrganization = organizationspositions.FindNearest(jobscandidate.begin, jobscandidate.end, distToOrganization);
                jobscandidate.score += 200 - ((distToEmail + distToPhone + distToName + distToOrganization));
            }
            foreach (OrganizationBodyCandidate organizationscandidate in organizations)
            {
                int distToName = 50;
                int distToEmail = 50;
                int distToPhone = 50;
                int distToJob = 50;
                distToName = namepositions.FindNearest(organizationscandidate.begin, organizationscandidate.end, distToName);
                distToPhone = phonepositions.FindNearest(organizationscandidate.begin, organizationscandidate.end, distToPhone);
                distToEmail = emailpositions.FindNearest(organizationscandidate.begin, organizationscandidate.end, distToEmail);
                distToJob = jobspositions.FindNearest(organizationscandidate.begin, organizationscandidate.end, distToJob);
                organizationscandidate.score += 200 - ((distToEmail + distToPhone + distToName + distToJob));
            }


            //adding details
            foreach (PhoneBodyCandidate phonecandidate in phones.Values)
            {
                foreach (Tuple<int, int> pos in phonecandidate.positions)
                {
                    // Each occurrence containing a hyphen or bracket adds 5, so "(383) 228-99-73"
                    // written once gains 10.
                    if (Body.Substring(pos.Item1, pos.Item2 - pos.Item1).Contains('-'))
                    {
                        phonecandidate.score += 5;
                    }
                    if (Body.Substring(pos.Item1, pos.Item2 - pos.Item1).Contains('('))
                    {
                        phonecandidate.score += 5;
                    }
                }
            }

            // Owners are resolved only after all scoring, against the full name list including the
            // surname-plus-initials matches.
            foreach (EmailBodyCandidate emailcandidate in emails.Values)
            {
                emailcandidate.FindOwner(names);
            }
            foreach (PhoneBodyCandidate phonecandidate in phones.Values)
            {
                phonecandidate.FindOwner(names);
            }
            foreach (JobsBodyCandidate jobscandidate in jobs)
            {
                jobscandidate.FindOwner(names);
            }
            foreach (OrganizationBodyCandidate organizationscandidate in organizations)
            {
                organizationscandidate.FindOwner(names);
            }

            if (senderMail != null)
            {
                // An address absent from the body is added with a flat score of 200 and no
                // positions. One that is present gains 1000 on top of the earlier 100 per exact
                // match.
                if (!emails.ContainsKey(senderMail.ToLower()))
                {
                    EmailBodyCandidate emailbody = new EmailBodyCandidate(senderMail);
                    emailbody.score = 200;
                    emails.Add(senderMail.ToLower(), emailbody);           
                }
                else
                {
                    emails[senderMail.ToLower()].score += 1000;
                }
            }
            
            // A display name equal to the address carries no name and is skipped.
            if (senderName != null && senderName != senderMail)
            {
                string SenderNameForParse = senderName;
                List<string> SenderNameWords = new List<string>(Regex.Split(SenderNameForParse, regexpname));
                bool IsFound = false;
                // Only the first word accepted as a name is handled, since every branch ends with
                // break. The right-hand surname is tried before the left one, the reverse of the
                // body scan.
                for (int i = 0; i < SenderNameWords.Count; i++)
                {
                    if (NamesDictionary.isName(SenderNameWords[i], 0))
                    {
                        //searching for "Something Pol" condition`
                        int patronymicOffset = 0;
                        if ((i < SenderNameWords.Count - 1) && (NamesDictionary.isParentName(SenderNameWords[i + 1])))
                        {
                            patronymicOffset = 1;
                        }
                        //searching for right junction
                        if (i < SenderNameWords.Count - 1 - patronymicOffset)
                        {
                            string rightCond = SenderNameWords[i + 1 + patronymicOffset];
                            if ((rightCond.Length >= 2) && (Char.IsUpper(rightCond[0])) && (Char.IsLower(rightCond[1])))
                            {
                                // This Add overload has no position and returns the candidate,
                                // which takes the 1000 bonus directly. The name, patronymic and
                                // surname words are then removed from the word list.
                                names.Add(SenderNameWords[i], SenderNameWords[i + 1 + patronymicOffset], (patronymicOffset == 0) ? "" : SenderNameWords[i + patronymicOffset]).score += 1000;
                                SenderNameWords.RemoveRange(i, 2 + patronymicOffset);
                                SenderNameForParse = string.Join(" ", SenderNameWords);
                                IsFound = true;
                                break;
                            }
                        }
                        //searching for left junction
                        if (i > 0)
                        {
                            string leftCond = SenderNameWords[i - 1];
                            if ((leftCond.Length >= 2) && (Char.IsUpper(leftCond[0])) && (Char.IsLower(leftCond[1])))
                            {
                                names.Add(SenderNameWords[i], SenderNameWords[i - 1], (patronymicOffset == 0) ? "" : SenderNameWords[i + patronymicOffset]).score += 1000;
                                // The range starts one word earlier so it covers the surname, the
                                // name and the patronymic.
                                SenderNameWords.RemoveRange(i - 1, 2 + patronymicOffset);
                                SenderNameForParse = string.Join(" ", SenderNameWords);
                                IsFound = true;
                                break;
                            }
                        }

                        // A name with no surname is still consumed, with its patronymic if
                        // present.
                        names.Add(SenderNameWords[i], "", (patronymicOffset == 1) ? SenderNameWords[i + 1] : "").score += 1000;
                        SenderNameWords.RemoveRange(i, 1 + patronymicOffset);
                        SenderNameForParse = string.Join(" ", SenderNameWords);
                        IsFound = true;
                        break;
                    }
                }
                
                // Whatever is left of the display name, such as a company part after the person's
                // name, is compared against organizations and jobs.
                List<string> SenderNameWordsfuzzy = FuzzyComparer.SplitToAlphaNumericalStrings(SenderNameForParse);

                foreach (OrganizationBodyCandidate organHyp in organizations){
                    List<string> OrganHypWords = FuzzyComparer.SplitToAlphaNumericalStrings(organHyp.value);
                    // Accepts almost equal word lists at threshold 0.65 or containment at 0.8. The
                    // break means at most one organization gets the 1000 bonus, the first in list
                    // order.
                    if (FuzzyComparer.WordsListAlmostEqual(SenderNameWordsfuzzy, OrganHypWords, 0.65) || FuzzyComparer.WordsListInOther(SenderNameWordsfuzzy, OrganHypWords, 0.8)){
                        organHyp.score += 1000;
                        IsFound = true;
                        break;
                    }
                }

                foreach (JobsBodyCandidate jobHyp in jobs)
                {
                    List<string> JobHypWords = FuzzyComparer.SplitToAlphaNumericalStrings(jobHyp.job);
                    if (FuzzyComparer.WordsListAlmostEqual(SenderNameWordsfuzzy, JobHypWords, 0.65) || FuzzyComparer.WordsListInOther(SenderNameWordsfuzzy, JobHypWords, 0.8))
                    {
                        jobHyp.score += 1000;
                        IsFound = true;
                        break;
                    }
                }

                // If neither a name nor an organization or job was recognised, the whole display
                // name becomes a name candidate with only 100.
                if (!IsFound)
                {
                    names.Add(SenderNameForParse, "", "").score += 100;
                }
            }
            
            // Recreated on every ParseMail call, so From/To entries must be added after parsing
            // the mail they belong to.
            FromToEntry = new Dictionary<string, string>();
        }

        /// <summary>
        /// The first description recorded for an address wins; later ones are ignored.
        /// </summary>
        public void AddFromToEntry(string address, string description)
        {
            // Keys are lower-cased here, as GetDataByEmail looks them up.
            address = address.ToLower();
            if (!FromToEntry.ContainsKey(address)){
                FromToEntry.Add(address, description);
            }
        }


        /// <summary>
        /// Needs a prior ParseMail call. Contact.Email keeps the caller's spelling while lookups
        /// use the lower-cased form.
        /// </summary>
        public ContactDataAMOCRMNew GetDataByEmail(string email)
        {
            ContactDataAMOCRMNew contact = new ContactDataAMOCRMNew();
            
            contact.Email = email;
            // The dictionaries below hold lower-cased addresses.
            email = email.ToLower();

            if (emails.ContainsKey(email))
            {
                EmailBodyCandidate targetEmailCandidate = emails[email];

                // Sorts copies so the parser's own collections keep their order for later calls.
                List<NameBodyCandidate> namelist = new List<NameBodyCandidate>(names.inner);
                List<PhoneBodyCandidate> phonelist = new List<PhoneBodyCandidate>(phones.Values);
                List<JobsBodyCandidate> jobslist = new List<JobsBodyCandidate>(jobs);
                List<OrganizationBodyCandidate> organizationslist = new List<OrganizationBodyCandidate>(organizations);

                Comparison<BodyItemWithOwner> genericSortingOrder;
                // With no owner, every list is ordered by score alone, highest first; the
                // comparison computes c2.score - c1.score.
                if (targetEmailCandidate.owner < 0)
                {
                    namelist.Sort((c1, c2) => -(c1.score) + (c2.score));
                    genericSortingOrder = (c1, c2) => -(c1.score) + (c2.score);
                }
                else
                {
                    // Names whose index equals the email's owner get +200 in the sort key.
                    namelist.Sort((c1, c2) => -(c1.score + ((c1.index == targetEmailCandidate.owner) ? 200:0)) + (c2.score + ((c2.index == targetEmailCandidate.owner) ? 200 : 0)));
                    // Items owned by another name get -200 and unowned items stay neutral. For
                    // example, a phone scored 150 but owned by someone else ranks below an unowned
                    // phone scored 60.
                    genericSortingOrder = (c1, c2) => -(c1.score + ((c1.owner >= 0 && c1.owner != targetEmailCandidate.owner)? -200:0)) + (c2.score + ((c2.owner >= 0 && c2.owner != targetEmailCandidate.owner) ? -200 : 0));
                }
                phonelist.Sort(genericSortingOrder);
                jobslist.Sort(genericSortingOrder);
                organizationslist.Sort(genericSortingOrder);

                // Distinct keeps the first occurrence of each string, so the ranked order
                // survives.
                contact.Names.AddRange(namelist.Select((NameBodyCandidate name) => name.ToString()).Distinct());
                contact.Phones.AddRange(phonelist.Select((PhoneBodyCandidate phone) => phone.ToString()).Distinct());
                contact.Jobs.AddRange(jobslist.Select((JobsBodyCandidate job) => job.ToString()).Distinct());
                contact.Organizations.AddRange(organizationslist.Select((OrganizationBodyCandidate organization) => organization.ToString()).Distinct());

                contact.Name = contact.Names.Count > 0 ? contact.Names[0] : "";
                contact.Phone = contact.Phones.Count > 0 ? contact.Phones[0] : "";
                contact.Job = contact.Jobs.Count > 0 ? contact.Jobs[0] : "";
                contact.Organization = contact.Organizations.Count > 0 ? contact.Organizations[0] : "";

                if (Properties.Settings.Default.EmailsToIgnore == null)
                {
                    Properties.Settings.Default.EmailsToIgnore = new System.Collections.Specialized.StringCollection();
                }
                // True when every entry of contact.emails is in the ignore setting; All also gives
                // true for an empty collection.
                contact.IsIgnored = contact.emails.All((string eml) => Properties.Settings.Default.EmailsToIgnore.Contains(eml));

                // When the top pick belongs to a different owner, the single field is blanked
                // rather than falling back to the next entry; the full lists stay filled.
                if (targetEmailCandidate.owner >= 0)
                {
                    //clearing found values that belong to another owner
                    if (namelist.Count > 0)
                    {
                        // Unlike the other kinds, a top name without a matching index is blanked
                        // even when it has no owner relation. The owner's name loses this way only
                        // if another name outscores it by more than 200.
                        if (namelist[0].index != targetEmailCandidate.owner)
                        {
                            contact.Name = "";
                        }
                    }
                    if (organizationslist.Count > 0)
                    {
                        if (organizationslist[0].owner >= 0 && organizationslist[0].owner != targetEmailCandidate.owner)
                        {
                            contact.Organization = "";
                        }
                    }
                    if (phonelist.Count > 0)
                    {
                        if (phonelist[0].owner >= 0 && phonelist[0].owner != targetEmailCandidate.owner)
                        {
                            contact.Phone = "";
                        }
                    }
                    if (jobslist.Count > 0)
                    {
                        if (jobslist[0].owner >= 0 && jobslist[0].owner != targetEmailCandidate.owner)
                        {
                            contact.Job = "";
                        }
                    }

                }
            }
            else if (FromToEntry.ContainsKey(email) && !FromToEntry[email].Contains('@'))
            {
                // Keeps only Latin and Cyrillic letters, digits, spaces and hyphens before the
                // name check.
                Regex regexDel = new Regex("[^a-zA-Zа-яА-Я0-9 -]");
                string Cleaned = regexDel.Replace(FromToEntry[email], "");
                string[] words = Cleaned.Split(new char[] { ' ' });
                // Only the first word is checked with isName, but the whole cleaned description
                // becomes the name. A leading space makes the first word empty.
                if (words.Length > 0 && NamesDictionary.isName(words[0], 0))
                {
                    contact.Name = Cleaned;
                }
            }


            // Runs on every path, so IsIgnored is set even when the address was not found in the
            // body.
            if (Properties.Settings.Default.EmailsToIgnore == null)
            {
                Properties.Settings.Default.EmailsToIgnore = new System.Collections.Specialized.StringCollection();
            }
            contact.IsIgnored = contact.emails.All((string eml) => Properties.Settings.Default.EmailsToIgnore.Contains(eml));


            return contact;
        }
    }
}
