// Stand-in for ServiceStack.Redis, which NuGet does not serve here. It holds only the members
// that LMSWcfServices.Redis.RedisClassService calls, and hands the work on to StackExchange.Redis
// against a real Redis server. A list is a Redis list; strings are stored as they are, values of
// other types as JSON.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace ServiceStack.Redis
{
    public class RedisClient : IDisposable
    {
        static readonly ConcurrentDictionary<string, Lazy<ConnectionMultiplexer>> connections =
            new ConcurrentDictionary<string, Lazy<ConnectionMultiplexer>>();

        readonly ConnectionMultiplexer connection;
        readonly IDatabase database;

        /// <param name="host">"host:port" of the Redis server.</param>
        public RedisClient(string host)
        {
            // abortConnect=false: a connection made while Redis is down reconnects once it is up.
            connection = connections.GetOrAdd(host,
                h => new Lazy<ConnectionMultiplexer>(() => ConnectionMultiplexer.Connect(h + ",abortConnect=false"))).Value;
            database = connection.GetDatabase();
            Lists = new RedisLists<string>(database);
        }

        /// <summary>The lists of strings, by key.</summary>
        public RedisLists<string> Lists { get; private set; }

        public RedisTypedClient<T> As<T>()
        {
            return new RedisTypedClient<T>(database);
        }

        /// <summary>The keys that match a glob pattern such as "Score*".</summary>
        public List<string> SearchKeys(string pattern)
        {
            IServer server = connection.GetServer(connection.GetEndPoints()[0]);
            return server.Keys(database.Database, pattern).Select(k => (string)k).ToList();
        }

        public void RemoveAll(IEnumerable<string> keys)
        {
            RedisKey[] redisKeys = keys.Select(k => (RedisKey)k).ToArray();
            if (redisKeys.Length > 0)
                database.KeyDelete(redisKeys);
        }

        /// <summary>The connection stays open for the next client of the same host.</summary>
        public void Dispose()
        {
        }
    }

    public class RedisTypedClient<T>
    {
        internal RedisTypedClient(IDatabase database)
        {
            Lists = new RedisLists<T>(database);
        }

        public RedisLists<T> Lists { get; private set; }
    }

    public class RedisLists<T>
    {
        readonly IDatabase database;

        internal RedisLists(IDatabase database)
        {
            this.database = database;
        }

        public RedisList<T> this[string key]
        {
            get { return new RedisList<T>(database, key); }
        }
    }

    public class RedisList<T> : IEnumerable<T>
    {
        readonly IDatabase database;
        readonly string key;

        internal RedisList(IDatabase database, string key)
        {
            this.database = database;
            this.key = key;
        }

        public int Count
        {
            get { return (int)database.ListLength(key); }
        }

        public void Add(T item)
        {
            string value = item is string ? (string)(object)item : JsonConvert.SerializeObject(item);
            database.ListRightPush(key, value);
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (RedisValue value in database.ListRange(key))
            {
                yield return typeof(T) == typeof(string)
                    ? (T)(object)(string)value
                    : JsonConvert.DeserializeObject<T>(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
