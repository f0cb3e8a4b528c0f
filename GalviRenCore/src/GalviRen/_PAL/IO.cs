/*
 * Thin static wrappers over System.IO for temp paths, the personal folder, directories and files.
 * Each method forwards to one framework call, so that call's exceptions reach the caller
 * unchanged.
 */
using System;
using System.IO;

namespace GalviRen._PAL
{
	public static class IO
	{
		#region Path

		public static string GetTempPath()
		{
			return Path.GetTempPath();
		}

		public static string GetTempFileName()
		{
			return Path.GetTempFileName();
		}

		#endregion

		#region Path

		public static string GetPersonalFolderPath()
		{
			return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		}

		#endregion

		#region Directory

		public static bool DirectoryExists(string dir)
		{
			return Directory.Exists(dir);
		}

		public static void DeleteDirectory(string dir)
		{
			// Recursive, so every file and subdirectory under dir is removed as well.
			Directory.Delete(dir, true);
		}

		public static void CreateDirectory(string dir)
		{
			Directory.CreateDirectory(dir);
		}

		public static string[] GetFiles(string dir)
		{
			return Directory.GetFiles(dir);
		}

		#endregion

		#region File

		public static void MoveFile(string source, string destination)
		{
			// An existing destination is replaced.
			File.Move(source, destination, true);
		}

		public static bool FileExists(string source)
		{
			return File.Exists(source);
		}

		public static Stream OpenRead(string file)
		{
			// The caller owns the returned stream and must dispose it.
			return File.OpenRead(file);
		}

		public static void WriteAllText(string path, string text)
		{
			// File.CreateText truncates any existing file and writes UTF-8.
			using (StreamWriter file = File.CreateText(path))
			{
				file.Write(text);
			}
		}

		public static void WriteBuffer(string file, byte[] buffer)
		{
			// File.Create truncates an existing file before the buffer is written.
			using (var stream = File.Create(file))
			{
				stream.Write(buffer, 0, buffer.Length);
			}
		}

		public static Stream OpenWrite(string file)
		{
			// File.OpenWrite does not truncate, so writing fewer bytes than the file already holds
			// leaves its old tail in place.
			return File.OpenWrite(file);
		}

		public static byte[] ReadStream(Stream input)
		{
			// Copies in 512-byte chunks until Read returns zero; for example, a 1300-byte stream
			// takes reads of 512, 512 and 276 before the final zero. The input is read from its
			// current position and left open.
			var buffer = new byte[0x200];
			using (MemoryStream stream = new MemoryStream())
			{
				int count;
				while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					stream.Write(buffer, 0, count);
				}
				return stream.ToArray();
			}
		}
		#endregion

	}
}
