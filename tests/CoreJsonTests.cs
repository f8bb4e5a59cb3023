using Core.Json;
using Xunit;

namespace Tests
{
    public class CoreJsonTests
    {
        public class Item
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public Item Next { get; set; }
        }

        [Fact]
        public void SerializesAndReadsBack()
        {
            var json = calriVioJsonConvert.SerializeObject(new Item { Name = "a", Count = 2 });
            Assert.DoesNotContain("Next", json);
            var back = calriVioJsonConvert.DeserializeObject<Item>(json);
            Assert.Equal("a", back.Name);
            Assert.Equal(2, back.Count);
            var list = calriVioJsonConvert.DeserializeObjectList<Item>("[{\"Name\":\"x\"},{\"Name\":\"y\",\"Count\":null}]");
            Assert.Equal(new[] { "x", "y" }, list.ConvertAll(p => p.Name));
        }

        [Fact]
        public void BadOrEmptyInputGivesNullOrDefault()
        {
            Assert.Null(calriVioJsonConvert.DeserializeObject<Item>("{not json"));
            Assert.Null(calriVioJsonConvert.DeserializeObject("", typeof(Item)));
            Assert.Equal(0, calriVioJsonConvert.DeserializeObject<int>("\"x\""));
            Assert.Null(calriVioJsonConvert.DeserializeObjectList<Item>("{}"));
            Assert.Equal("", calriVioJsonConvert.SerializeObject(null));
        }

        [Fact]
        public void SerializeSkipsReferenceLoops()
        {
            var item = new Item { Name = "loop" };
            item.Next = item;
            Assert.Null(calriVioJsonConvert.DeserializeObject<Item>(calriVioJsonConvert.SerializeObject(item)).Next);
            Assert.Null(calriVioJsonConvert.CloneByJson<Item>(null, null));
        }
    }
}
