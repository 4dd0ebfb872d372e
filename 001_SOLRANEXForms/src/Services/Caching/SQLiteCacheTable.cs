using SQLite;

namespace SOLRANEX.Forms.Services.Caching
{
	/// <summary>
	/// A row of the cache: the key and the serialized value.
	/// </summary>
	public class SQLiteCacheTable
	{
		/// <summary>
		/// SQLite builds rows through this constructor when it reads them.
		/// </summary>
		public SQLiteCacheTable()
		{
		}

		public SQLiteCacheTable(string key, byte[] blob)
		{
			Key = key;
			Blob = blob;
		}

		[PrimaryKey]
		public string Key { get; set; }

		public byte[] Blob { get; set; }
	}
}
