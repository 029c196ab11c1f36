/*
 * Exercises the Redis wrapper against a live server: strings, hashes, lists and sorted sets in one
 * test, and publish, subscribe and key listing and clearing in the other. The wrapper adds a fixed
 * prefix to each key it is given. The CompleteKey variants take the full key, which lets the tests
 * read a prefixed value directly and place one key outside the prefix. Objects are stored as JSON,
 * so a string read returns the raw JSON while a typed read rebuilds the object.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ELLARIO.Services.Tool;
using Xunit;

namespace ELLARIO.Tests
{
    public class RedisHelperTests
    {
        public class Note
        {
            public int ID { get; set; }
            public string Text { get; set; }
        }

        [Fact]
        public void StringsHashesListsAndSortedSets()
        {
            Support.Reset();
            RedisHelper.StringSet("s", "plain");
            // The CompleteKey read needs the prefix written out, because StringSet added it.
            Assert.Equal("plain", RedisHelper.StringGetCompleteKey<string>("ELLARIO_Test_s"));
            RedisHelper.StringAppend("s", "+more");
            // Returns the old text and stores the note in its place as JSON.
            Assert.Equal("plain+more", RedisHelper.StringGetAndSet<string>("s", new Note { ID = 1, Text = "n" }));
            Assert.Equal("{\"ID\":1,\"Text\":\"n\"}", RedisHelper.StringGet<string>("s"));
            Assert.Equal("n", RedisHelper.StringGet<Note>("s").Text);
            // Swapping into a missing key gives null as the old value.
            Assert.Null(RedisHelper.StringGetAndSet<Note>("fresh", 5));
            // The key expires after 200 ms, and sleeping twice that long gives the server time to
            // drop it.
            RedisHelper.StringSet("brief", 1, TimeSpan.FromMilliseconds(200));
            Assert.Equal(1, RedisHelper.StringGet<int>("brief"));
            Thread.Sleep(400);
            Assert.False(RedisHelper.CheckKey("brief"));

            Assert.True(RedisHelper.HashSet("h", "a", new Note { ID = 1 }));
            // False means the field already existed, yet the value is still replaced, as the ID of
            // 2 read back shows.
            Assert.False(RedisHelper.HashSet("h", "a", new Note { ID = 2 }));
            RedisHelper.HashSet("h", new Dictionary<string, Note> { { "b", new Note { ID = 3 } }, { "c", new Note { ID = 4 } } });
            Assert.True(RedisHelper.HashExists("h", "b"));
            Assert.Equal(2, RedisHelper.HashGet<Note>("h", "a").ID);
            Assert.Null(RedisHelper.HashGet<Note>("h", "x"));
            Assert.Equal(new[] { 3, 4 }, RedisHelper.HashGet<Note>("h", new[] { "b", "c" }).ConvertAll(n => n.ID));
            // Multi-field reads keep the requested order and put null where a field, or the whole
            // hash, is missing.
            Assert.Null(RedisHelper.HashGet<Note>("h", new[] { "b", "x" })[1]);
            Assert.Equal(new string[] { null }, RedisHelper.HashGet<string>("h2", new[] { "x" }));
            Assert.Equal(3, RedisHelper.HashGetAll<Note>("h").Count);
            Assert.Equal(new[] { "a", "b", "c" }, RedisHelper.HashKeys("h"));
            Assert.Equal(3, RedisHelper.HashValues<Note>("h").Count);
            Assert.Equal(3, RedisHelper.HashLength("h"));
            Assert.True(RedisHelper.HashDelete("h", "a"));
            // Only existing fields count, so deleting one present and one absent field returns 1.
            Assert.Equal(1, RedisHelper.HashDelete("h", new[] { "b", "zz" }));
            Assert.Equal(1, RedisHelper.HashLength("h"));

            RedisHelper.ListRightPush("l", "b");
            RedisHelper.ListRightPush("l", "c");
            RedisHelper.ListLeftPush("l", "a");
            RedisHelper.ListRightPush("l", "c");
            Assert.Equal(new[] { "a", "b", "c", "c" }, RedisHelper.ListRange<string>("l"));
            // Removes every copy of the value, leaving two of the four entries.
            RedisHelper.ListRemove("l", "c");
            Assert.Equal(2, RedisHelper.ListLength("l"));
            Assert.Equal("b", RedisHelper.ListRightPop<string>("l"));
            Assert.Equal("a", RedisHelper.ListLeftPop<string>("l"));
            // Popping an empty list gives null.
            Assert.Null(RedisHelper.ListLeftPop<string>("l"));

            Assert.True(RedisHelper.SortedSetAdd("z", "x", 2));
            Assert.True(RedisHelper.SortedSetAdd("z", "y", 1));
            // Returns false because the member already exists. Its score still moves to 3, which
            // places it after x in rank order.
            Assert.False(RedisHelper.SortedSetAdd("z", "y", 3));
            Assert.Equal(new[] { "x", "y" }, RedisHelper.SortedSetRangeByRank<string>("z"));
            Assert.Equal(new[] { "y", "x" }, RedisHelper.SortedSetRangeByRank<string>("z", order: 1));
            // Increment returns the new score: 2 + 3 = 5.
            Assert.Equal(5, RedisHelper.SortedSetIncrement("z", "x", 3));
            Assert.True(RedisHelper.SortedSetRemove("z", "y"));
            Assert.Equal(1, RedisHelper.SortedSetLength("z"));
        }

        [Fact]
        public void PublishSubscribeAndKeysUnderThePrefix()
        {
            Support.Reset();
            var got = new System.Collections.Concurrent.BlockingCollection<Note>();
            RedisHelper.Subscribe<Note>("chan", (channel, note) => got.Add(note));
            // The pauses give the subscription time to reach the server before publishing and
            // again after unsubscribing. Publish returns how many subscribers received the
            // message.
            Thread.Sleep(200);
            Assert.Equal(1, RedisHelper.Publish("chan", new Note { ID = 9, Text = "hi" }));
            Assert.True(got.TryTake(out var note, 3000));
            Assert.Equal("hi", note.Text);
            RedisHelper.Unsubscribe("chan");
            Thread.Sleep(200);
            Assert.Equal(0, RedisHelper.Publish("chan", new Note()));

            RedisHelper.StringSetCompleteKey("Other_k", 1);
            RedisHelper.StringSet("app:1", 1);
            RedisHelper.StringSet("app:2", 2);
            RedisHelper.StringSet("misc", 3);
            // The key set without the prefix is not listed. The server returns keys in no fixed
            // order, hence the ordinal sort.
            Assert.Equal(new[] { "ELLARIO_Test_app:1", "ELLARIO_Test_app:2", "ELLARIO_Test_misc" }, Sorted(RedisHelper.GetAllKey()));
            Assert.True(RedisHelper.RemoveKey("misc"));
            Assert.False(RedisHelper.CheckKey("misc"));
            RedisHelper.StringSet("misc", 3);
            // Clearing by start counts the two app keys, and clearing everything then counts only
            // the one remaining prefixed key. The outside key survives both clears until it is
            // removed by its full name.
            Assert.Equal(2, RedisHelper.ClearAllStartsWithKey("app:"));
            Assert.Equal(1, RedisHelper.ClearAllKey());
            Assert.Empty(RedisHelper.GetAllKey());
            Assert.True(RedisHelper.CheckKeyCompleteKey("Other_k"));
            RedisHelper.RemoveKeyCompleteKey("Other_k");
        }

        private static List<string> Sorted(List<string> keys)
        {
            keys.Sort(StringComparer.Ordinal);
            return keys;
        }
    }
}
