/*
 * Tests the SerializeToXml and Deserialize extension methods against small model types declared
 * here, whose serialization attributes set the expected XML shape. Each test writes an object to a
 * string and parses it into an XElement. It then checks element and attribute names, or reads the
 * object back and compares values. The model types hold no logic. Their XmlEnum, XmlInclude,
 * XmlArrayItem, XmlElement, XmlIgnore and XmlAttribute attributes are what the tests exercise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Xunit;
using ZenvoVo.XmlSerializer;

namespace ZenvoVo.Tests.Library
{
    /// <summary>
    /// Happy is written as "very-happy", but a test also expects the plain field name "Happy" to
    /// read back as Happy.
    /// </summary>
    public enum Mood { Calm, [XmlEnum("very-happy")] Happy }

    /// <summary>
    /// XmlInclude is what lets a Dog element come back as a Dog when Deserialize&lt;Animal&gt; is
    /// called.
    /// </summary>
    [XmlInclude(typeof(Dog))]
    public class Animal
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    public class Dog : Animal
    {
        public int Age { get; set; }
    }

    public class Zoo
    {
        [XmlAttribute]
        public string City { get; set; }
        public Mood Mood { get; set; }
        /// <summary>
        /// Each item's element name follows its runtime type, so the Nabi Animal is written as
        /// Animal and the Rex Dog as Dog.
        /// </summary>
        [XmlArrayItem("Animal", typeof(Animal)), XmlArrayItem("Dog", typeof(Dog))]
        public List<Animal> Animals { get; set; }
        /// <summary>
        /// Secret must not appear in the XML and must be null after reading, even though it was set
        /// to "key".
        /// </summary>
        [XmlIgnore]
        public string Secret { get; set; }
    }

    public class Shelf
    {
        public Animal Back { get; set; }
        /// <summary>
        /// Front is written under Cover, so the reader must map that element name back to the
        /// declared Animal type rather than look up a type called Cover.
        /// </summary>
        [XmlElement("Cover")]
        public Animal Front { get; set; }
        [XmlArrayItem("Shot", typeof(Animal))]
        public List<Animal> Shots { get; set; }
        /// <summary>
        /// With no setter, reading must add items to the list the constructor made.
        /// </summary>
        public List<string> Labels { get; } = new List<string>();
    }

    /// <summary>
    /// Front | Back is 3, a value with no single field of its own, and it must still round-trip.
    /// </summary>
    [System.Flags]
    public enum Paws { None = 0, Front = 1, Back = 2 }

    public class Box<T> { public T Value { get; set; } }

    public class Row : List<string> { }

    public class Kennel
    {
        public Paws Paws { get; set; }
        [XmlArrayItem("Tag", typeof(string))]
        public string[] Tags { get; set; }
        public HashSet<string> Toys { get; set; }
        public Box<string> Bed { get; set; }
        public Row Row { get; set; }
        /// <summary>
        /// Code has no getter, so there is nothing to write and the test expects no Code element.
        /// </summary>
        public string Code { set { } }
    }

    public class XmlSerializerTests
    {
        /// <summary>
        /// Trims a leading U+FEFF so that a byte-order mark at the start of the serialized string
        /// does not reach XElement.Parse.
        /// </summary>
        private static XElement Parse(string xml) { return XElement.Parse(xml.TrimStart('\uFEFF')); }

        [Fact]
        public void An_object_goes_to_XML_and_back()
        {
            Zoo zoo = new Zoo { City = "Seoul", Mood = Mood.Happy, Secret = "key", Animals = new List<Animal> { new Animal { Name = "Nabi" }, new Dog { Name = "Rex", Age = 3 } } };

            XElement xml = Parse(zoo.SerializeToXml());
            Zoo back = xml.Deserialize<Zoo>();

            Assert.Equal("Seoul", (string)xml.Attribute("City"));
            Assert.Equal("very-happy", (string)xml.Element("Mood"));
            Assert.Null(xml.Element("Secret"));
            // The item names must keep the list order: Animal first, then Dog.
            Assert.Equal(new[] { "Animal", "Dog" }, xml.Element("Animals").Elements().Select(e => e.Name.LocalName));
            Assert.Equal("Seoul", back.City);
            Assert.Equal(Mood.Happy, back.Mood);
            Assert.Null(back.Secret);
            Assert.Equal(new[] { "Nabi", "Rex" }, back.Animals.Select(a => a.Name));
            Assert.Equal(3, ((Dog)back.Animals[1]).Age);
        }

        [Fact]
        public void An_element_of_an_included_type_gives_that_type_and_an_unknown_element_gives_null()
        {
            // A serialized Dog read as an Animal yields a Dog with Age 5. A Cat element, which no
            // included type matches, yields null rather than an exception.
            Assert.Equal(5, ((Dog)Parse(new Dog { Name = "Bo", Age = 5 }.SerializeToXml()).Deserialize<Animal>()).Age);
            Assert.Null(XElement.Parse("<Cat name=\"Nabi\"/>").Deserialize<Animal>());
        }

        [Fact]
        public void An_enum_reads_its_field_name_as_well_as_its_XmlEnum_name_and_a_root_name_can_be_given()
        {
            Assert.Equal(Mood.Happy, XElement.Parse("<Mood>Happy</Mood>").Deserialize<Mood>());
            Assert.Equal(Mood.Happy, XElement.Parse("<Mood>very-happy</Mood>").Deserialize<Mood>());
            // The optional argument replaces the default root name Animal with Pet.
            Assert.Equal("Pet", Parse(new Animal { Name = "Nabi" }.SerializeToXml("Pet")).Name.LocalName);
        }

        [Fact]
        public void An_object_member_named_apart_from_its_type_is_read_as_the_declared_type()
        {
            Shelf back = Parse(new Shelf { Back = new Animal { Name = "Nabi" }, Front = new Animal { Name = "Rex" } }.SerializeToXml()).Deserialize<Shelf>();

            Assert.Equal("Nabi", back.Back.Name);
            Assert.Equal("Rex", back.Front.Name);
        }

        [Fact]
        public void The_items_of_a_member_are_written_and_read_under_its_XmlArrayItem_name()
        {
            XElement xml = Parse(new Shelf { Shots = new List<Animal> { new Animal { Name = "Bo" } } }.SerializeToXml());

            Assert.Equal(new[] { "Shot" }, xml.Element("Shots").Elements().Select(e => e.Name.LocalName));
            Assert.Equal(new[] { "Bo" }, xml.Deserialize<Shelf>().Shots.Select(a => a.Name));
        }

        [Fact]
        public void The_items_of_a_read_only_collection_are_added_to_it()
        {
            Shelf shelf = new Shelf();
            shelf.Labels.Add("top");

            Assert.Equal(new[] { "top" }, Parse(shelf.SerializeToXml()).Deserialize<Shelf>().Labels);
        }

        [Fact]
        public void A_flags_combination_and_an_array_member_go_to_XML_and_back()
        {
            Kennel back = Parse(new Kennel { Paws = Paws.Front | Paws.Back, Tags = new[] { "old", "calm" } }.SerializeToXml()).Deserialize<Kennel>();

            Assert.Equal(Paws.Front | Paws.Back, back.Paws);
            Assert.Equal(new[] { "old", "calm" }, back.Tags);
        }

        [Fact]
        public void Sets_wrappers_and_indexed_items_are_written_and_a_set_only_member_is_left_out()
        {
            XElement xml = Parse(new Kennel { Toys = new HashSet<string> { "ball" }, Bed = new Box<string> { Value = "mat" }, Row = new Row { "a", "b" } }.SerializeToXml());

            Assert.Equal("ball", (string)xml.Element("Toys").Element("String"));
            Assert.Equal("mat", (string)xml.Element("Bed").Element("Value"));
            // The list subclass Row expects its strings nested one level deeper, under an Item
            // element.
            Assert.Equal(new[] { "a", "b" }, xml.Element("Row").Element("Item").Elements("String").Select(e => e.Value));
            Assert.Null(xml.Element("Code"));
            // A bare HashSet<string> root is named Strings, matching the String name its items get
            // under Toys.
            Assert.Equal("Strings", Parse(new HashSet<string> { "ball" }.SerializeToXml()).Name.LocalName);
        }
    }
}
