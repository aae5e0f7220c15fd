/*
 * Tests of XMLContactParser's helpers, which filter and merge the CRM's XML and JSON contact lists
 * by address and id and cut single elements out of XML replies. Each takes strings or JArrays and
 * returns new text or arrays, which the tests read back with LINQ to XML or Json.NET.
 */
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using OutlookContactsParser;
using Xunit;

namespace AmoCRM.Tests
{
    public class XMLContactParserTests
    {
        /// <summary>
        /// Contact 1 carries the same address twice, differing only in case, which the first test
        /// relies on.
        /// </summary>
        const string ContactsXml = @"<response><contacts>
            <contact><id>1</id><name>Иван Петров</name><emails><email><value>Ivan.Petrov@romashka.example</value></email><email><value>ivan.petrov@romashka.example</value></email></emails></contact>
            <contact><id>2</id><name>Олег</name><emails><email><value>oleg@romashka.example</value></email></emails></contact>
            </contacts></response>";

        [Fact]
        public void XmlContactsMatchTheAddressInAnyCaseOncePerValue()
        {
            // The search address is in yet another case; matching ignores case, and contact 1
            // comes back once for each matching value, so its id appears twice.
            XElement found = XElement.Parse(XMLContactParser.GetContactsWithEmail(ContactsXml, "IVAN.PETROV@romashka.example"));

            Assert.Equal(new[] { "1", "1" }, found.Elements("contact").Select(c => c.Element("id").Value).ToArray());
            // GetContactsCount counts contact elements, so the repeated contact counts 2, and a
            // search with no match gives 0.
            Assert.Equal(2, XMLContactParser.GetContactsCount(found.ToString()));
            Assert.Equal(0, XMLContactParser.GetContactsCount(XMLContactParser.GetContactsWithEmail(ContactsXml, "nobody@romashka.example")));
        }

        [Fact]
        public void XmlUnionKeepsTheFirstOfEachIdAndDropsEmptyIds()
        {
            string first = "<contacts><contact><id>1</id><name>A</name></contact><contact><id></id><name>B</name></contact></contacts>";
            string second = "<contacts><contact><id>1</id><name>C</name></contact><contact><id>3</id><name>D</name></contact></contacts>";

            XElement union = XElement.Parse(XMLContactParser.UnionContactsList(first, second));

            // A keeps id 1 over C from the second list, B is dropped for its empty id, and D is
            // added.
            Assert.Equal(new[] { "A", "D" }, union.Elements("contact").Select(c => c.Element("name").Value).ToArray());
            // A null first list and an empty second one give a list with no contacts rather than
            // an error.
            Assert.Equal(0, XMLContactParser.GetContactsCount(XMLContactParser.UnionContactsList(null, "")));
        }

        [Fact]
        public void JsonContactsMatchTheAddressOfTheirEmailFieldOnce()
        {
            // Contact 1 matches in two EMAIL fields and in two cases; 2 has the address only in a
            // PHONE field; 3 has no fields; 4 has a longer address that merely starts with the
            // search text.
            string json = @"{ ""_embedded"": { ""contacts"": [
                { ""id"": 1, ""custom_fields_values"": [
                    { ""field_code"": ""EMAIL"", ""values"": [ { ""value"": ""ivan.petrov@romashka.example"" }, { ""value"": ""IVAN.PETROV@romashka.example"" } ] },
                    { ""field_code"": ""EMAIL"", ""values"": [ { ""value"": ""ivan.petrov@romashka.example"" } ] } ] },
                { ""id"": 2, ""custom_fields_values"": [
                    { ""field_code"": ""PHONE"", ""values"": [ { ""value"": ""ivan.petrov@romashka.example"" } ] } ] },
                { ""id"": 3, ""custom_fields_values"": null },
                { ""id"": 4, ""custom_fields_values"": [
                    { ""field_code"": ""EMAIL"", ""values"": [ { ""value"": ""ivan.petrov@romashka.example.org"" } ] } ] } ] } }";

            JArray found = XMLContactParser.GetContactsWithEmailtoJArray(json, "Ivan.Petrov@romashka.example");

            // Only contact 1, and once: the match ignores case, needs the whole value, looks only
            // at EMAIL fields, and lists a contact once however many values match, unlike the XML
            // search above.
            Assert.Equal(new[] { 1 }, found.Select(c => (int)c["id"]).ToArray());
            // An empty reply gives an empty array.
            Assert.Empty(XMLContactParser.GetContactsWithEmailtoJArray("", "ivan.petrov@romashka.example"));
        }

        [Fact]
        public void JsonUnionKeepsTheFirstOfEachId()
        {
            JArray first = JArray.Parse(@"[ { ""id"": 1, ""name"": ""A"" }, { ""name"": ""no id"" } ]");
            JArray second = JArray.Parse(@"[ { ""id"": 1, ""name"": ""C"" }, { ""id"": 3, ""name"": ""D"" } ]");

            JArray union = XMLContactParser.UnionContactsList(first, second);

            // The element with no id is dropped, as an empty id is in the XML union.
            Assert.Equal(new[] { "A", "D" }, union.Select(c => (string)c["name"]).ToArray());
            // Two null arrays give an empty array, not null.
            Assert.Empty(XMLContactParser.UnionContactsList((JArray)null, null));
        }

        [Fact]
        public void DealsAreTheOnesLinkedToTheContactId()
        {
            string response = @"<response><deals>
                <deal><id>10</id><contacts><contact>7</contact></contacts></deal>
                <deal><id>11</id><contacts><contact>8</contact><contact>7</contact></contacts></deal>
                <deal><id>12</id><contacts><contact>8</contact></contacts></deal>
                </deals></response>";

            // Deals are picked by contact id 7 in their contacts list: deals 10 and 11 list it,
            // while deal 12 lists only 8.
            XElement deals = XElement.Parse(XMLContactParser.GetDealsWithEmail(response, "ivan.petrov@romashka.example", "7"));

            Assert.Equal(new[] { "10", "11" }, deals.Elements("deal").Select(d => d.Element("id").Value).ToArray());
        }

        [Fact]
        public void UsersContactsAndRootContactAreCutOutOfTheResponse()
        {
            // Each helper returns one inner element of the reply as text: the users element, the
            // contacts element, or the contact under root.
            XElement users = XElement.Parse(XMLContactParser.GetUsers("<response><users><user><id>100</id></user></users></response>"));
            XElement contacts = XElement.Parse(XMLContactParser.GetContacts(ContactsXml));
            XElement contact = XElement.Parse(XMLContactParser.GetContactFromRoot("<root><contact><id>5</id></contact></root>"));

            Assert.Equal("100", users.Element("user").Element("id").Value);
            Assert.Equal(2, XMLContactParser.GetContactsCount(contacts.ToString()));
            Assert.Equal("5", contact.Element("id").Value);
        }
    }
}
