/*
 * Tests of the parsers that turn CRM replies into contact, task and deal objects, fed inline JSON
 * and XML with no add-in or network. The API contact parse takes the contact, a phone-type table
 * and a separate company object; tasks and deals are parsed into the lists of a
 * ContactDataAMOCRMEx, with deals given user and status tables to name their ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using OutlookContactsParser;
using Xunit;

namespace AmoCRM.Tests
{
    public class ParsingTests
    {
        /// <summary>
        /// Phone-type table keyed by enum_id: a phone whose enum_id is 2 is read through MOB and
        /// becomes PhoneType.Mobile.
        /// </summary>
        static readonly Dictionary<int, string> PhoneTypes = new Dictionary<int, string>() { { 1, "WORK" }, { 2, "MOB" } };

        [Fact]
        public void ApiContactReadsFieldsPhonesLeadsAndCompany()
        {
            var contact = new ContactDataAMOCRM();
            // The duplicated EMAIL value and the second phone, which has an enum_code of FAX and
            // no enum_id, check duplicate removal and the use of the code when the id is absent.
            contact.Parse(JObject.Parse(@"{ ""id"": 1000, ""name"": ""Иван Петров"",
                ""custom_fields_values"": [
                    { ""field_code"": ""EMAIL"", ""values"": [ { ""value"": ""ivan.petrov@romashka.example"" }, { ""value"": ""ivan.petrov@romashka.example"" } ] },
                    { ""field_code"": ""PHONE"", ""values"": [ { ""value"": ""+7 (495) 123-45-67"", ""enum_id"": 2 }, { ""value"": ""+7 (495) 765-43-21"", ""enum_code"": ""FAX"" } ] },
                    { ""field_code"": ""POSITION"", ""values"": [ { ""value"": ""Директор"" } ] } ],
                ""_embedded"": { ""leads"": [ { ""id"": 12 }, { ""id"": 34 } ], ""companies"": [ { ""id"": 500 } ] } }"),
                PhoneTypes, JObject.Parse(@"{ ""id"": 500, ""name"": ""ООО Ромашка"" }"));

            Assert.Equal(1000, contact.id);
            Assert.Equal("Иван Петров", contact.Name);
            Assert.Equal(new[] { "ivan.petrov@romashka.example" }, contact.emails);
            Assert.Equal(new[] { PhoneType.Mobile, PhoneType.Fax }, contact.Phones.Select(p => p.Type).ToArray());
            Assert.Equal("Директор", contact.Job);
            // Lead ids are joined into the text [12,34], the same form the XML parse gives.
            Assert.Equal("[12,34]", contact.linked_leads_id);
            Assert.Equal(500, contact.CompanyId);
            // The company name comes from the company object passed as the third argument, since
            // _embedded holds only its id.
            Assert.Equal("ООО Ромашка", contact.Company);
        }

        [Fact]
        public void ApiContactWithoutLeadsOrCompanyHasNone()
        {
            var contact = new ContactDataAMOCRM();
            // A null custom_fields_values and empty lead and company arrays must parse without
            // error.
            contact.Parse(JObject.Parse(@"{ ""id"": 1, ""name"": ""Олег"", ""custom_fields_values"": null, ""_embedded"": { ""leads"": [], ""companies"": [] } }"),
                PhoneTypes, new JObject());

            // No leads still give the text [] rather than null or an empty string.
            Assert.Equal("[]", contact.linked_leads_id);
            Assert.Equal(0, contact.CompanyId);
            // With an empty company object and no embedded company, CompanyId stays 0 and Company
            // null.
            Assert.Null(contact.Company);
        }

        [Fact]
        public void PrivateApiContactElementIsRead()
        {
            ContactDataAMOCRMEx contact = null;
            // In the private API's XML, the phone type is given as the text WORK instead of an
            // enum id.
            XMLContactParser.GetDetailedDescription(@"<contact><id>1000</id><name>Иван Петров</name><position>Директор</position>
                <company_id>500</company_id><company_name>ООО Ромашка</company_name>
                <emails><email><value>ivan.petrov@romashka.example</value></email></emails>
                <phones><phone><value>+7 (495) 123-45-67</value><type>WORK</type></phone></phones>
                <leads><lead>2000</lead><lead>2001</lead></leads></contact>", c => contact = c);

            Assert.Equal(1000, contact.id);
            Assert.Equal("Иван Петров", contact.Name);
            Assert.Equal("Директор", contact.Job);
            Assert.Equal(500, contact.CompanyId);
            Assert.Equal("ООО Ромашка", contact.Company);
            Assert.Equal("ivan.petrov@romashka.example", contact.Email);
            Assert.Equal(PhoneType.Work, contact.Phones.Single().Type);
            Assert.Equal("[2000,2001]", contact.linked_leads_id);
            // Parsing a contact loads no deals; those come only from ParseDeals.
            Assert.Empty(contact.Deals);
        }

        [Fact]
        public void TasksSkipCompletedOnesAndNameTheirType()
        {
            var contact = new ContactDataAMOCRMEx();
            // A fixed UTC due time is turned into Unix seconds and spliced into every task of the
            // JSON.
            long due = new DateTimeOffset(2030, 12, 20, 10, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();
            // Task 2 is completed and must be skipped; type ids 1 and 2 are named CALL and
            // MEETING, and the unknown 7 falls back to TASK.
            contact.ParseTasks(@"{ ""_embedded"": { ""tasks"": [
                { ""id"": 1, ""text"": ""Позвонить"", ""complete_till"": " + due + @", ""is_completed"": false, ""task_type_id"": 1, ""responsible_user_id"": 100, ""created_by"": 101 },
                { ""id"": 2, ""text"": ""Готово"", ""complete_till"": " + due + @", ""is_completed"": true, ""task_type_id"": 2 },
                { ""id"": 3, ""text"": ""Встреча"", ""complete_till"": " + due + @", ""is_completed"": false, ""task_type_id"": 2 },
                { ""id"": 4, ""text"": ""Своё"", ""complete_till"": " + due + @", ""is_completed"": false, ""task_type_id"": 7 } ] } }");
            // An empty reply must be accepted and add nothing, so the three tasks from the first
            // call remain.
            contact.ParseTasks("");

            Assert.Equal(new[] { "CALL", "MEETING", "TASK" }, contact.Tasks.Select(t => t.Type).ToArray());
            TaskDataAMOCRM call = contact.Tasks[0];
            Assert.Equal("Позвонить", call.Text);
            // complete_till is read as UTC seconds and shown in local time.
            Assert.Equal(new DateTime(2030, 12, 20, 10, 0, 0, DateTimeKind.Utc).ToLocalTime(), call.Finish);
            // responsible_user_id becomes Responsible and created_by becomes Owner.
            Assert.Equal(100, call.Responsible);
            Assert.Equal(101, call.Owner);
        }

        [Fact]
        public void DealsTakeUserAndStatusNamesAndEitherDateForm()
        {
            var contact = new ContactDataAMOCRMEx();
            // The first deal uses created_at and updated_at, the second date_create and
            // last_modified, so both date forms are read; the second deal's user 999 and status 1
            // are in neither table.
            contact.ParseDeals(JArray.Parse(@"[
                { ""id"": 2000, ""name"": ""Поставка"", ""price"": 150000, ""responsible_user_id"": 100, ""status_id"": 142, ""created_by"": 100, ""created_at"": 1700000000, ""updated_at"": 1700003600 },
                { ""id"": 2001, ""name"": ""Сервис"", ""price"": 2500.5, ""responsible_user_id"": 999, ""status_id"": 1, ""date_create"": 1700000000, ""last_modified"": 1700003600 } ]"),
                new Dictionary<int, string>() { { 100, "Анна" } }, new Dictionary<int, string>() { { 142, "Успешно реализовано" } });

            DealDataAMOCRM first = contact.Deals[0], second = contact.Deals[1];
            Assert.Equal(150000m, first.Price);
            Assert.Equal("Анна", first.ResponsibleName);
            Assert.Equal("Успешно реализовано", first.Status);
            Assert.Equal(142, first.StatusID);
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700003600).LocalDateTime, first.Changed);
            Assert.Equal(2500.5m, second.Price);
            // An id missing from its table gives an empty name rather than null or an error.
            Assert.Equal("", second.ResponsibleName);
            Assert.Equal("", second.Status);
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime, second.Created);
        }
    }
}
