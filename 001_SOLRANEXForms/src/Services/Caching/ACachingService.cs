using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Caching;
using SOLRANEX.Core.Services.Serialization;
using SOLRANEX.Core.Services.Serialization.JsonNET;
using SOLRANEX.Core.Validation;
using SQLite;
using JsonSerializer = SOLRANEX.Core.Services.Serialization.JsonNET.JsonSerializer;

namespace SOLRANEX.Forms.Services.Caching
{
	/// <summary>
	/// Service for Persistent Caching of CLR Objects as bytes in a SQLite database according
	/// to a Key/Value pair
	/// </summary>
	public abstract class ACachingService : ICachingService
	{
		private readonly SQLiteAsyncConnection _AsyncConnection;
		private IByteSerializer _ByteSerializer;
		private readonly SQLiteConnection _Connection;

		protected ACachingService(string databasePath)
		{
			_AsyncConnection = new SQLiteAsyncConnection(databasePath, true);
			_Connection = new SQLiteConnection(databasePath, true);
			// The table is created through the synchronous connection at construction, before
			// either connection reads or writes.
			_Connection.CreateTable<SQLiteCacheTable>();
		}

		/// <summary>
		/// The serialization used to convert CLR objects into bytes for storage within the
		/// SQLite cache. Overridable per platform by implementation
		/// </summary>
		/// <value>The byte serializer.</value>
		private IByteSerializer ByteSerializer => _ByteSerializer ?? (_ByteSerializer = GetByteSerializer());

		/// <summary>
		/// The service Type used for resolving the service. It must always be the base class
		/// of the service, not the service itself!.
		/// </summary>
		/// <value>The type of the i service.</value>
		public Type IService => typeof (ICachingService);

		/// <summary>
		/// The order of the service. Defines the index of the service within the Core IOC.
		/// </summary>
		public int Order { get; private set; }

		/// <summary>
		/// Defines what kind of service this is, whether its portable or platform specific.
		/// </summary>
		/// <value>The type of the service.</value>
		public ServiceType ServiceType => ServiceType.Portable;

		/// <summary>
		/// Gets the byte serializer to used for serialization of objects
		/// before storage within the cache
		/// </summary>
		/// <returns>The byte serializer.</returns>
		public IByteSerializer GetByteSerializer()
		{
			// Once a serializer has been chosen, it is reused for the life of the service.
			if (_ByteSerializer != null)
			{
				return _ByteSerializer;
			}

			if (Core.IOC.Resolver.IsSet && Core.IOC.Resolver.IsRegistered<ISerializationService>())
			{
				var service = Core.IOC.Resolver.Resolve<ISerializationService>();
				_ByteSerializer = service?.GetSerializer();
			}

			// Default to the NewtonSoft serializer if no other serializers have been registered
			if (_ByteSerializer == null)
			{
				_ByteSerializer = new JsonSerializer();
			}

			return _ByteSerializer;
		}

		/// <summary>
		/// Adds the specified key and value to the Cache
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public bool Add<T>(string key, T value)
		{
			// Serialization failures from GetBytes propagate to the caller. The result is true
			// only when exactly one row was affected.
			return _Connection.InsertOrReplace(new SQLiteCacheTable(key, GetBytes(value))) == 1;
		}

		/// <summary>
		/// Adds the specified key and value to the Cache
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public async Task<bool> AddAsync<T>(string key, T value)
		{
			return (await _AsyncConnection.InsertOrReplaceAsync(new SQLiteCacheTable(key, GetBytes(value)))) == 1;
		}

		
		/// <summary>
		/// Removes all CLR objects stored within the cache
		/// </summary>
		public bool FlushAll()
		{
			_Connection.DeleteAll<SQLiteCacheTable>();
			// Always reports true. Exceptions from DeleteAll propagate.
			return true;
		}
		
		/// <summary>
		/// Retrieves a Deserailized CLR object from the cache if it exists. Otherwise returns the
		/// fallback value of the type
		/// </summary>
		/// <param name="key">Key.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T Get<T>(string key, T fallback = default(T))
		{
			var item = _Connection.Find<SQLiteCacheTable>(tbl => tbl.Key == key);
			return GetObject(item, fallback);
		}

		/// <summary>
		/// Retrieves a dictionary of deserialized CLR objects from the cache according to the provided
		/// enumerables keys. Any keys which do not exist won't appear within the returned dictionary
		/// </summary>
		/// <returns>The all.</returns>
		/// <param name="keys">Keys.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public IDictionary<string, T> GetAll<T>(IEnumerable<string> keys)
		{
			// Keys whose lookup yields null are dropped. A key listed twice makes ToDictionary
			// throw.
			return
				keys.Select(a => new {Key = a, Item = Get<T>(a)})
					.Where(a => a.Item != null)
					.ToDictionary(item => item.Key, item => item.Item);
		}

		/// <summary>
		/// Retrieves a dictionary of deserialized CLR objects from the cache according to the provided
		/// enumerables keys. Any keys which do not exist won't appear within the returned dictionary
		/// </summary>
		/// <returns>The all.</returns>
		/// <param name="keys">Keys.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public async Task<IDictionary<string, T>> GetAllAsync<T>(IEnumerable<string> keys)
		{
			var dictionary = new Dictionary<string, T>();
			foreach (var item in keys.Select(a => new { Key = a, Item = GetAsync<T>(a) }).Where(a => a.Item != null))
			{
				// Keys whose value comes back null are dropped, as in GetAll. A key listed twice
				// makes Dictionary.Add throw.
				var value = await item.Item;
				if (value != null)
				{
					dictionary.Add(item.Key, value);
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Gets a deserialized CLR object from the cache asynchronously
		/// </summary>
		/// <returns>The async.</returns>
		/// <param name="key">Key.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public async Task<T> GetAsync<T>(string key)
		{
			var item = await _AsyncConnection.FindAsync<SQLiteCacheTable>(key);
			return GetObject(item, fallback: default(T));
		}

		/// <summary>
		/// Serializes an object to bytes using the provided serializer or throws a runtime exception.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		protected byte[] GetBytes<T>(T obj)
		{
			var serialized = ByteSerializer?.SerializeToBytes(obj);
			// A null result, whether from the serializer or a missing one, is turned into an
			// exception so that no empty blob is stored.
			if (serialized == null)
			{
				throw new Exception($"Failed to serialize object to bytes. [Obj: {obj}]");
			}
			return serialized;
		}

		/// <summary>
		/// Retrieves a CLR Object from the cache if it exists. Otherwise returns the
		/// supplied fallback value.
		/// </summary>
		/// <returns>The object.</returns>
		/// <param name="item">Item.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		protected T GetObject<T>(SQLiteCacheTable item, T fallback = default(T))
		{
			// Missing rows and blobs that fail to deserialize both yield the fallback.
			// Deserialization errors are logged, not thrown.
			try
			{
				// Return our fallback value if the item doesn't exist or the blob can't be serialized
				return item != null ? ByteSerializer.Deserialize<T>(item.Blob) : fallback;
			}
			catch (Exception e)
			{
				SOLRANEXApplication.LogException(e);
				return fallback;
			}
		}

		/// <summary>
		/// Removes the specified CLR Obj from the cache.
		/// </summary>
		/// <param name="key">Key.</param>
		public bool Remove(string key)
		{
			return _Connection.Delete<SQLiteCacheTable>(key) == 1;
		}

		/// <summary>
		/// Removes all the CLR Objects specified within the provided enumerable keys
		/// </summary>
		/// <param name="keys">Keys.</param>
		public bool RemoveAll(IEnumerable<string> keys)
		{
			// Select is lazy, so ToArray is what actually runs each Remove. The result is always
			// true, whatever each removal returned.
			keys.Select(Remove).ToArray();
			return true;
		}

		/// <summary>
		/// Removes all the desired keys asynchronously
		/// </summary>
		/// <returns>The all async.</returns>
		/// <param name="keys">Keys.</param>
		public async Task<bool> RemoveAllAsync(IEnumerable<string> keys)
		{
			// Each RemoveAsync finishes synchronously, so the removals run one after another while
			// the keys are enumerated.
			await Task.WhenAll(keys.Select(RemoveAsync));
			return true;
		}

		/// <summary>
		/// Removes the desired key asynchronously
		/// </summary>
		/// <returns>The async.</returns>
		/// <param name="key">Key.</param>
		public async Task<bool> RemoveAsync(string key)
		{
			// Task.Delay(0) returns an already completed task, so Remove runs on the calling
			// thread.
			await Task.Delay(0);
			return Remove(key);
		}

		/// <summary>
		/// Replaces the object at the specified key with the example 
		/// object. It retains indexing at its original value.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public bool Replace<T>(string key, T value)
		{
			// && short-circuits, so for a key not already stored Remove returns false and nothing
			// is written.
			return Remove(key) && Add(key, value);
		}

		/// <summary>
		/// Replaces the object at the specified key with the example 
		/// object. It retains indexing at its original value.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public async Task<bool> ReplaceAsync<T>(string key, T value)
		{
			var removed = await RemoveAsync(key);
			if (removed)
			{
				// Runs only when the removal succeeded, so as in Replace a missing key gets no
				// value.
				removed = await AddAsync(key, value);
			}
			return removed;
		}

		/// <summary>
		/// Sets the supplied value within the cache. If the value exists already
		/// it will be replaced. 
		/// </summary>
		/// <returns><c>true</c>, if item was set, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public bool Set<T>(string key, T value)
		{
			// Unlike Add, serialization and database errors are logged and reported as false
			// instead of thrown.
			try
			{
				return _Connection.InsertOrReplace(new SQLiteCacheTable(key, GetBytes(value))) == 1;
			}
			catch (Exception e)
			{
				SOLRANEXApplication.LogException(e, $"[ICachingService: Failed to set key '{key}' with value '{value}']");
				return false;
			}
		}

		/// <summary>
		/// Sets all the provided values within the cache.
		/// </summary>
		/// <returns>The all async.</returns>
		/// <param name="values">Values.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public Task SetAllAsync<T>(IDictionary<string, T> values)
		{
			// All sets start at once and their individual results are discarded.
			return Task.WhenAll(values.Select(value => SetAsync(value.Key, value.Value)));
		}

		/// <summary>
		/// Sets the supplied value within the cache. If the value exists already
		/// it will be replaced.
		/// </summary>
		/// <returns>The async.</returns>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public async Task<bool> SetAsync<T>(string key, T value)
		{
			return (await _AsyncConnection.InsertOrReplaceAsync(new SQLiteCacheTable(key, GetBytes(value))) == 1);
		}

		/// <summary>
		/// Removes all CLR objects stored within the cache asynchronously
		/// </summary>
		/// <returns>The all async.</returns>
		public async Task<bool> FlushAllAsync()
		{
			await Task.Delay(0);
			return FlushAll();
		}

		/// <summary>
		/// Sets the order. This is done during the Core bootstrapping process. It is the fundamental indexing
		/// of the service within the Core application
		/// </summary>
		/// <param name="order">Order.</param>
		public void SetOrder(int order)
		{
			Order = order;
		}

	}
}
