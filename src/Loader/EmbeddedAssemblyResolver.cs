/*
 * Hooks AppDomain.AssemblyResolve once to supply assemblies the runtime cannot find. A request
 * first gets any already-loaded assembly whose simple name matches, ignoring case. Otherwise it
 * reads an embedded resource whose name comes from that simple name, passes the resource through a
 * helper type, and loads the resulting bytes from memory. If that load throws FileLoadException or
 * BadImageFormatException, the bytes are written under the temp directory and loaded from that
 * file. Results are cached by requested name in a hashtable that also serves as the lock for every
 * resolve.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using static G8P716YXoYGIMWpPcOM.eravZIYaN3RR2HwMKfX;

namespace QuaviRio.Loader;

internal class EmbeddedAssemblyResolver
{
	internal static void Initialize()
	{
		// The flag keeps repeated Initialize calls from attaching the handler more than once.
		if (!s_initialized)
		{
			s_initialized = true;
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.AssemblyResolve += OnAssemblyResolve;
		}
	}

	private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs ea)
	{
		Hashtable hashtable = s_loadedAssemblies;
		lock (hashtable)
		{
			string requestedName = ea.Name.Trim();
			// Keys are full trimmed names, so requests for two versions of one assembly get
			// separate entries; a cache hit skips both searches and is returned at the end.
			Assembly assembly = (Assembly)s_loadedAssemblies[requestedName];
			if (assembly == null)
			{
				try
				{
					string simpleName = GetShortName(requestedName);
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					foreach (Assembly loadedAssembly in assemblies)
					{
						// Upper-casing both sides lets a request for "foo, Version=1.0" match a
						// loaded assembly named "Foo".
						if (loadedAssembly.GetName().Name.ToUpper() == simpleName.ToUpper())
						{
							return loadedAssembly;
						}
					}
				}
				catch
				{
				}
			}
			if (assembly == null)
			{
				try
				{
					RSACryptoServiceProvider.UseMachineKeyStore = true;
					string baseName = GetShortName(requestedName);
					byte[] bytes = Encoding.Unicode.GetBytes(baseName);
					// The resource name is a constant prefix plus the Base64 of a transform
					// applied to the UTF-16 bytes of the simple name.
					string resourceName = qcC1JTe9lc(49600) + Convert.ToBase64String(U7u1PF9Amh(bytes));
					Stream manifestResourceStream = typeof(EmbeddedAssemblyResolver).Assembly.GetManifestResourceStream(resourceName);
					if (manifestResourceStream != null)
					{
						try
						{
							G8P716YXoYGIMWpPcOM.eravZIYaN3RR2HwMKfX.sQjYjiSmTJ0ruh5QJiA decryptor = new G8P716YXoYGIMWpPcOM.eravZIYaN3RR2HwMKfX.sQjYjiSmTJ0ruh5QJiA(manifestResourceStream);
							decryptor.XD9uVJjvJd().Position = 0L;
							// The buffer is sized from the resource stream's length and filled
							// through the helper before the helper is closed.
							byte[] rawAssembly = new byte[manifestResourceStream.Length];
							decryptor.Fu3EaXXqJg(rawAssembly, 0, rawAssembly.Length);
							decryptor.YgoEYpI7e0();
							bool loadFailed = default(bool);
							Assembly result = null;
							try
							{
								result = Assembly.Load(rawAssembly);
							}
							catch (FileLoadException)
							{
								loadFailed = true;
							}
							catch (BadImageFormatException)
							{
								loadFailed = true;
							}
							if (loadFailed)
							{
								// The file goes in a folder named after the resource, and its name
								// is the simple name plus a constant suffix.
								string tempDirectory = Path.Combine(Path.GetTempPath(), resourceName);
								string tempFile = Path.Combine(tempDirectory, baseName + qcC1JTe9lc(49632));
								// The file is rewritten when it is missing or not yet extracted in
								// this process; after a failed write the file is loaded only when it
								// holds these same bytes, else the name is left unresolved.
								if (!File.Exists(tempFile) || !s_extractedFiles.ContainsKey(tempFile))
								{
									try
									{
										// The path is recorded before writing, so later requests
										// in this process reuse the file instead of rewriting it.
										s_extractedFiles[tempFile] = null;
										if (!Directory.Exists(Path.GetDirectoryName(tempFile)))
										{
											Directory.CreateDirectory(Path.GetDirectoryName(tempFile));
										}
										FileStream fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write);
										fileStream.Write(rawAssembly, 0, rawAssembly.Length);
										fileStream.Close();
									}
									catch
									{
										if (!File.ReadAllBytes(tempFile).SequenceEqual(rawAssembly))
										{
											s_extractedFiles.Remove(tempFile);
											return null;
										}
									}
								}
								result = Assembly.LoadFile(tempFile);
								s_loadedAssemblies.Add(requestedName, result);
								return result;
							}
							s_loadedAssemblies.Add(requestedName, result);
							return result;
						}
						catch (Exception)
						{
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return assembly;
		}
	}

	private static string GetShortName(string fullName)
	{
		string text = fullName.Trim();
		int num = text.IndexOf(',');
		if (num >= 0)
		{
			text = text.Substring(0, num);
		}
		return text;
	}

	/// <summary>
	/// Maps each requested full name to the assembly loaded for it, and also serves as the lock for
	/// OnAssemblyResolve.
	/// </summary>
	private static Hashtable s_loadedAssemblies = new Hashtable();

	/// <summary>
	/// Keys are the temp file paths written in this process; the values are always null.
	/// </summary>
	private static Hashtable s_extractedFiles = new Hashtable();

	private static bool s_initialized = false;
}
