/*
 * Checks how CRM JSON becomes contact, deal and task objects. ContactDataAMOCRM reads the id,
 * names, post, company, emails and phones. ContactDataAMOCRMEx also takes an activities array for
 * tasks, and ParseDeals adds deals to it. TaskDataAMOCRM derives its group from its finish time.
 * Each test parses a literal and needs no add-in.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using OutlookContactsParser;
using Xunit;

namespace Bitrix24.Tests
{
    public class ParsingTests
    {
        [Fact]
        public void ContactJoinsNamesAndReadsItsFields()
        {
            // The same email appears under two value types, plus one empty value, and the phones
            // repeat a MOBILE number and include a SKYPE entry.
            var contact = new ContactDataAMOCRM(JObject.Parse(@"{
                ""ID"": ""7"", ""NAME"": ""Иван"", ""LAST_NAME"": ""Петров"", ""POST"": ""Директор"",
                ""COMPANY_ID"": ""5"", ""COMPANY"": ""ООО Ромашка"",
                ""EMAIL"": [ { ""VALUE"": ""ivan@romashka.example"", ""VALUE_TYPE"": ""WORK"" },
                             { ""VALUE"": ""ivan@romashka.example"", ""VALUE_TYPE"": ""HOME"" },
                             { ""VALUE"": """" } ],
                ""PHONE"": [ { ""VALUE"": ""+7 495 1234567"", ""VALUE_TYPE"": ""MOBILE"" },
                             { ""VALUE"": ""+7 495 7654321"", ""VALUE_TYPE"": ""SKYPE"" },
                             { ""VALUE"": ""+7 495 1234567"", ""VALUE_TYPE"": ""MOBILE"" } ]
            }"));

            Assert.Equal(7, contact.id);
            // NAME and LAST_NAME are joined with a space.
            Assert.Equal("Иван Петров", contact.Name);
            Assert.Equal("Директор", contact.Job);
            Assert.Equal(5, contact.CompanyId);
            Assert.Equal("ООО Ромашка", contact.Company);
            // The repeated email collapses to one and the empty value is dropped.
            Assert.Equal(new[] { "ivan@romashka.example" }, contact.emails);
            // The repeated mobile is dropped and SKYPE maps to Other, leaving two phones in the
            // order Mobile, Other.
            Assert.Equal(new[] { PhoneType.Mobile, PhoneType.Other }, contact.Phones.Select(p => p.Type).ToArray());
        }

        [Fact]
        public void ContactWithoutIdOrNameKeepsItsDefaults()
        {
            var contact = new ContactDataAMOCRM(JObject.Parse(@"{ ""LAST_NAME"": null, ""EMAIL"": [] }"));

            // Without an ID the id stays -1, and with a null LAST_NAME the Name stays null rather
            // than empty.
            Assert.Equal(-1, contact.id);
            Assert.Null(contact.Name);
            Assert.Empty(contact.emails);
            Assert.Empty(contact.Phones);
        }

        [Fact]
        public void DealsReadPriceStageAndDates()
        {
            // The activities array is empty, so only ParseDeals below fills the contact.
            var contact = new ContactDataAMOCRMEx(JObject.Parse(@"{ ""ID"": ""1"" }"), new JArray());
            contact.ParseDeals(JArray.Parse(@"[
                { ""ID"": ""11"", ""TITLE"": ""Поставка"", ""OPPORTUNITY"": ""1500.50"", ""CURRENCY_NAME"": ""руб."",
                  ""STATUS_NAME"": ""Переговоры в процессе"", ""SORT_ID"": 3, ""ASSIGNED_BY_ID"": ""1"",
                  ""ASSIGNED_BY_NAME"": ""Анна Иванова"", ""CREATED_BY_ID"": ""2"",
                  ""DATE_CREATE"": ""2024-03-15T14:05:00+03:00"", ""DATE_MODIFY"": ""03/16/2024 09:00:00"" },
                { ""ID"": ""12"", ""TITLE"": ""Сервис"" } ]"));

            DealDataAMOCRM deal = contact.Deals[0];
            Assert.Equal(11, deal.Id);
            Assert.Equal(1500.50m, deal.Price);
            Assert.Equal("руб.", deal.Currency);
            Assert.Equal(3, deal.SortID);
            // In this data StatusID comes out equal to SORT_ID, 3.
            Assert.Equal(3, deal.StatusID);
            Assert.Equal("Анна Иванова", deal.ResponsibleName);
            // Bitrix24 sends ISO dates with an offset; they arrive in local time.
            Assert.Equal(new DateTimeOffset(2024, 3, 15, 14, 5, 0, TimeSpan.FromHours(3)).LocalDateTime, deal.Created);
            // A month/day/year date without an offset is read as that wall-clock time,
            // unconverted.
            Assert.Equal(new DateTime(2024, 3, 16, 9, 0, 0), deal.Changed);
            // The second deal has no OPPORTUNITY, so its price is 0.
            Assert.Equal(0m, contact.Deals[1].Price);
        }

        [Fact]
        public void TasksSkipLettersUndatedAndCompletedOnes()
        {
            // Of the four activities only the first is kept: the second is a letter, the third has
            // the 9999-12-31 deadline taken as undated, and the fourth is completed.
            var contact = new ContactDataAMOCRMEx(JObject.Parse(@"{ ""ID"": ""1"" }"), JArray.Parse(@"[
                { ""ID"": ""1"", ""SUBJECT"": ""Позвонить"", ""TYPE_NAME"": ""CALL"", ""COMPLETED"": ""N"", ""RESPONSIBLE_ID"": ""1"", ""AUTHOR_ID"": ""2"", ""DEADLINE"": ""12/20/2030 10:00:00"" },
                { ""ID"": ""2"", ""SUBJECT"": ""Письмо"", ""TYPE_NAME"": ""LETTER"", ""COMPLETED"": ""N"", ""DEADLINE"": ""12/20/2030 10:00:00"" },
                { ""ID"": ""3"", ""SUBJECT"": ""Без даты"", ""TYPE_NAME"": ""TASK"", ""COMPLETED"": ""N"", ""DEADLINE"": ""12/31/9999 23:59:59"" },
                { ""ID"": ""4"", ""SUBJECT"": ""Готово"", ""TYPE_NAME"": ""MEETING"", ""COMPLETED"": ""Y"", ""DEADLINE"": ""12/20/2030 10:00:00"" } ]"));

            TaskDataAMOCRM task = Assert.Single(contact.Tasks);
            Assert.Equal(1, task.Id);
            Assert.Equal("Позвонить", task.Text);
            Assert.Equal("CALL", task.Type);
            Assert.Equal(new DateTime(2030, 12, 20, 10, 0, 0), task.Finish);
            // Owner is taken from AUTHOR_ID (2), not from RESPONSIBLE_ID (1).
            Assert.Equal(2, task.Owner);
            // A deadline in 2030 is far ahead, so it groups as Onwards.
            Assert.Equal(Utils.TimeGroupNames.Onwards, task.Group);
        }

        [Fact]
        public void OverdueTaskIsGroupedAsOverdue()
        {
            var task = new TaskDataAMOCRM() { Finish = DateTime.Now.AddMinutes(-1) };

            // A finish one minute in the past is already overdue.
            Assert.Equal("Просроченные", task.Group);
        }
    }
}
