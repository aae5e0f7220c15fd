/*
 * Candidates that MailParser finds in a mail body: e-mails, phones, jobs, organizations and names.
 * Each keeps where it stands in the text and a score; the ones other than names also learn which
 * name candidate stands nearest to them, their owner, so that a mail's details can be told apart
 * by person.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace OutlookContactsParser
{
    /// <summary>
    /// Spans of the text, each from its first character to just past its last one.
    /// </summary>
    public class LocationList : IEnumerable<Tuple<int, int>>
    {
        public List<Tuple<int, int>> locations = new List<Tuple<int, int>>();

        public void Add(int begin, int end)
        {
            locations.Add(new Tuple<int, int>(begin, end));
        }

        /// <summary>
        /// The distance in characters between two spans: 0 when they touch or overlap.
        /// </summary>
        public static int Distance(int begin1, int end1, int begin2, int end2)
        {
            if (end1 <= begin2)
                return begin2 - end1;
            if (end2 <= begin1)
                return begin1 - end2;
            return 0;
        }

        /// <summary>
        /// The distance from the span to the nearest span of the list, capped at maxDistance, so
        /// an empty list or spans further away give maxDistance.
        /// </summary>
        public int FindNearest(int begin, int end, int maxDistance)
        {
            int nearest = maxDistance;
            foreach (Tuple<int, int> location in locations)
                nearest = Math.Min(nearest, Distance(begin, end, location.Item1, location.Item2));
            return nearest;
        }

        public int FindNearest(Tuple<int, int> position, int maxDistance)
        {
            return FindNearest(position.Item1, position.Item2, maxDistance);
        }

        public IEnumerator<Tuple<int, int>> GetEnumerator()
        {
            return locations.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A candidate that belongs to the person whose name stands nearest before it, as details
    /// follow a name in a signature, or else nearest after it. owner is that name's index in the
    /// name list, or -1 while no name with a position is known.
    /// </summary>
    public class BodyItemWithOwner
    {
        public int score = 0;
        public int owner = -1;
        public LocationList positions = new LocationList();

        /// <summary>
        /// Where the candidate stands in the text.
        /// </summary>
        protected virtual IEnumerable<Tuple<int, int>> Spans
        {
            get { return positions; }
        }

        public void FindOwner(NameBodyCandidatesList names)
        {
            int nearest = int.MaxValue;
            bool nearestBefore = false;
            foreach (NameBodyCandidate name in names.inner)
            {
                foreach (Tuple<int, int> namePosition in name.positions)
                {
                    foreach (Tuple<int, int> position in Spans)
                    {
                        bool before = namePosition.Item1 <= position.Item1;
                        int distance = LocationList.Distance(namePosition.Item1, namePosition.Item2, position.Item1, position.Item2);
                        if ((before && !nearestBefore) || (before == nearestBefore && distance < nearest))
                        {
                            nearest = distance;
                            nearestBefore = before;
                            owner = name.index;
                        }
                    }
                }
            }
        }
    }

    public class EmailBodyCandidate : BodyItemWithOwner
    {
        public string email;

        public EmailBodyCandidate(string email)
        {
            this.email = email;
        }

        public override string ToString()
        {
            return email;
        }
    }

    public class PhoneBodyCandidate : BodyItemWithOwner
    {
        public string phone;
        /// <summary>
        /// The digits of the number alone, so "(383) 228-99-73" gives "3832289973", and a number
        /// written without its code is a suffix of its longer form.
        /// </summary>
        public string shortphone;

        public PhoneBodyCandidate(string phone)
        {
            this.phone = phone.Trim();
            shortphone = new string(phone.Where(Char.IsDigit).ToArray());
        }

        public override string ToString()
        {
            return phone;
        }
    }

    /// <summary>
    /// A candidate that stands in one span of the text.
    /// </summary>
    public class SpanBodyItem : BodyItemWithOwner
    {
        public int begin;
        public int end;

        protected override IEnumerable<Tuple<int, int>> Spans
        {
            get { return new[] { new Tuple<int, int>(begin, end) }; }
        }
    }

    public class JobsBodyCandidate : SpanBodyItem
    {
        public string job;
        /// <summary>
        /// Where the profession word that the job was found by starts in the text.
        /// </summary>
        public int professionStart;

        public JobsBodyCandidate(int begin, string job, int professionStart)
        {
            this.job = job;
            this.begin = begin;
            this.professionStart = professionStart;
            end = begin + job.Length;
        }

        /// <summary>
        /// Whether the span from begin to end overlaps the job.
        /// </summary>
        public bool JobsCross(int begin, int end)
        {
            return begin < this.end && this.begin < end;
        }

        /// <summary>
        /// A name, phone or e-mail that the job's words ran over is not part of the job: the job
        /// is cut to the side of it that holds the profession word.
        /// </summary>
        public bool JobsCross(Tuple<int, int> position)
        {
            if (!JobsCross(position.Item1, position.Item2))
                return false;
            if (position.Item1 <= professionStart)
            {
                job = job.Substring(Math.Min(position.Item2 - begin, job.Length)).TrimStart(' ', '-');
                begin = end - job.Length;
            }
            else
            {
                job = job.Substring(0, position.Item1 - begin).TrimEnd(' ', '-');
                end = begin + job.Length;
            }
            return true;
        }

        public override string ToString()
        {
            return job;
        }
    }

    public class OrganizationBodyCandidate : SpanBodyItem
    {
        public string value;

        public OrganizationBodyCandidate(int begin, string value)
        {
            this.value = value.Trim();
            this.begin = begin;
            end = begin + value.Length;
        }

        public override string ToString()
        {
            return value;
        }
    }

    public class NameBodyCandidate
    {
        public string first;
        public string last;
        public string middle;
        public int score = 0;
        /// <summary>
        /// The candidate's place in its list, which other candidates name as their owner.
        /// </summary>
        public int index;
        public LocationList positions = new LocationList();

        public NameBodyCandidate(string first, string last, string middle, int index)
        {
            this.first = first;
            this.last = last;
            this.middle = middle;
            this.index = index;
        }

        public override string ToString()
        {
            return string.Join(" ", new[] { first, middle, last }.Where(part => part.Length > 0));
        }
    }

    /// <summary>
    /// Name candidates in the order found; a name found again is the same candidate, with one
    /// more position.
    /// </summary>
    public class NameBodyCandidatesList
    {
        public List<NameBodyCandidate> inner = new List<NameBodyCandidate>();

        /// <summary>
        /// Adds a name without a position, such as one read from the sender's display name.
        /// </summary>
        public NameBodyCandidate Add(string first, string last, string middle)
        {
            NameBodyCandidate candidate = inner.Find(name => name.first == first && name.last == last && name.middle == middle);
            if (candidate == null)
            {
                candidate = new NameBodyCandidate(first, last, middle, inner.Count);
                inner.Add(candidate);
            }
            return candidate;
        }

        /// <summary>
        /// Adds a name whose words start at position; the span covers the words and the spaces
        /// between them.
        /// </summary>
        public NameBodyCandidate Add(string first, string last, string middle, int position)
        {
            NameBodyCandidate candidate = Add(first, last, middle);
            candidate.positions.Add(position, position + candidate.ToString().Length);
            return candidate;
        }
    }
}
