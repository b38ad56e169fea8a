/*
 * File helpers for the game's data. A file written with encode is the Base64 of its UTF-8 text, and
 * is read back with the same flag; streaming assets are read as they ship. An asset bundle is a zip
 * file and is copied as it is; a folder (such as appassets, which holds the bundles) is copied whole.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class FileUtils
{
	#region Content

	public static string ReadContent(string path, bool encoded)
	{
		string content = File.ReadAllText(path);
		return encoded ? Encoding.UTF8.GetString(Convert.FromBase64String(content)) : content;
	}

	public static void WriteContent(string content, string path, bool encode)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, encode ? Convert.ToBase64String(Encoding.UTF8.GetBytes(content)) : content);
	}

	public static string ReadContentFromStreamingAssets(string fileName)
	{
		return File.ReadAllText(Path.Combine(Application.streamingAssetsPath, fileName));
	}

	/// <summary>True when the file is not plain JSON (which starts with '{' or '['), so it was written encoded.</summary>
	public static bool IsEncryptedJsonFile(string path)
	{
		string content = File.ReadAllText(path).TrimStart();
		return !(content.StartsWith("{") || content.StartsWith("["));
	}

	/// <summary>The file's MD5 as lower-case hex, as download checksums are given.</summary>
	public static string checkMD5(string path)
	{
		using (MD5 md5 = MD5.Create())
		using (FileStream stream = File.OpenRead(path))
		{
			return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
		}
	}

	#endregion

	#region Files and folders

	/// <summary>Copies a file, or a folder with its content, creating the destination's folder.</summary>
	public static void CopyFile(string sourcePath, string destPath, bool overwrite)
	{
		if (Directory.Exists(sourcePath))
		{
			CopyDirectory(sourcePath, destPath, overwrite);
			return;
		}
		Directory.CreateDirectory(Path.GetDirectoryName(destPath));
		File.Copy(sourcePath, destPath, overwrite);
	}

	/// <summary>Copies the folder and everything in it; existing files are replaced only when overwrite.</summary>
	public static void CopyDirectory(string sourcePath, string destPath, bool overwrite)
	{
		Directory.CreateDirectory(destPath);
		foreach (string file in Directory.GetFiles(sourcePath))
		{
			string target = Path.Combine(destPath, Path.GetFileName(file));
			if (overwrite || !File.Exists(target))
				File.Copy(file, target, true);
		}
		foreach (string dir in Directory.GetDirectories(sourcePath))
		{
			CopyDirectory(dir, Path.Combine(destPath, Path.GetFileName(dir)), overwrite);
		}
	}

	public static void DeleteDirectory(string path, bool recursive)
	{
		if (Directory.Exists(path))
			Directory.Delete(path, recursive);
	}

	/// <summary>Copies the streaming-assets folder or file (a bundle) at relativePath, if it ships, to destPath unless destPath exists.</summary>
	public static void CopyDirFromStreamingAssetsIfNotExist(string relativePath, string destPath)
	{
		string sourcePath = Path.Combine(Application.streamingAssetsPath, relativePath);
		if ((Directory.Exists(sourcePath) || File.Exists(sourcePath)) && !Directory.Exists(destPath) && !File.Exists(destPath))
			CopyFile(sourcePath, destPath, false);
	}

	#endregion
}
