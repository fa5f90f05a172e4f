/*
 * Describes one file to upload under a key. When no file name is given, it is taken from the last
 * segment of the path.
 */
using System.IO;

namespace MelveNex.Core.Data
{
	public struct FileToUpload
	{
		public readonly string Key;
		public readonly string Path;
		public readonly string FileName;

		public FileToUpload(string key, string path, string fileName)
		{
			Key = key;
			Path = path;
			FileName = fileName;
		}
		public FileToUpload(string key, string path) :
			this(key, path, System.IO.Path.GetFileName(path)) { }
	}
}
