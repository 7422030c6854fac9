// Stand-in for Dropbox.Api, the client of a cloud storage service. Nothing leaves this machine:
// "uploads" are copied into a local folder named by the appSettings key DropboxStandInFolder
// (default: QuaviRio-Dropbox under the user's temp folder), and listings read that folder.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dropbox.Api.Files;

namespace Dropbox.Api
{
	public class DropboxClient : IDisposable
	{
		public DropboxClient(string oauth2AccessToken)
		{
			if (string.IsNullOrEmpty(oauth2AccessToken))
				throw new ArgumentNullException(nameof(oauth2AccessToken));
			string root = ConfigurationManager.AppSettings["DropboxStandInFolder"];
			Files = new FilesUserRoutes(string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "QuaviRio-Dropbox") : root);
		}

		public FilesUserRoutes Files { get; }

		public void Dispose()
		{
		}
	}
}

namespace Dropbox.Api.Files
{
	public class FilesUserRoutes
	{
		private readonly string root;

		internal FilesUserRoutes(string root)
		{
			this.root = root;
		}

		/// <summary>The local path of a Dropbox path such as "/Clinics/a.rtf" ("" is the root).</summary>
		private string Local(string path) => Path.Combine(root, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));

		public Task<ListFolderResult> ListFolderAsync(string path, bool recursive, bool includeMediaInfo, bool includeDeleted, bool includeHasExplicitSharedMembers, bool includeMountedFolders)
		{
			string dir = Local(path);
			if (!Directory.Exists(dir))
				throw new DirectoryNotFoundException(path);
			var option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			var entries = Directory.GetDirectories(dir, "*", option).Select(d => (Metadata)new FolderMetadata(Path.GetFileName(d)))
				.Concat(Directory.GetFiles(dir, "*", option).Select(f => new FileMetadata(Path.GetFileName(f), (ulong)new FileInfo(f).Length)));
			return Task.FromResult(new ListFolderResult(entries.ToList()));
		}

		/// <summary>Copies the body to the commit's path. Add never overwrites: with autorename a taken name gets " (n)" added, without it the upload fails.</summary>
		public async Task<FileMetadata> UploadAsync(CommitInfo commitInfo, Stream body)
		{
			string target = Local(commitInfo.Path);
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			string stem = Path.Combine(Path.GetDirectoryName(target), Path.GetFileNameWithoutExtension(target)), ext = Path.GetExtension(target);
			for (int n = 1; File.Exists(target); n++)
			{
				if (!commitInfo.Autorename)
					throw new IOException("Upload conflict: " + commitInfo.Path);
				target = $"{stem} ({n}){ext}";
			}
			using (var file = new FileStream(target, FileMode.CreateNew))
				await body.CopyToAsync(file).ConfigureAwait(false);
			return new FileMetadata(Path.GetFileName(target), (ulong)new FileInfo(target).Length);
		}
	}

	public class CommitInfo
	{
		public CommitInfo(string path, WriteMode mode, bool autorename, DateTime? clientModified, bool mute, IEnumerable<object> propertyGroups, bool strictConflict)
		{
			Path = path;
			Autorename = autorename;
		}

		public string Path { get; }
		public bool Autorename { get; }
	}

	public class WriteMode
	{
		/// <summary>Never overwrite an existing file.</summary>
		public sealed class Add : WriteMode
		{
			public static readonly Add Instance = new Add();
		}
	}

	public class ListFolderResult
	{
		public ListFolderResult(IList<Metadata> entries)
		{
			Entries = entries;
		}

		public IList<Metadata> Entries { get; }
	}

	public class Metadata
	{
		public Metadata(string name)
		{
			Name = name;
		}

		public string Name { get; }
		public bool IsFile => this is FileMetadata;
		public bool IsFolder => this is FolderMetadata;
		public FileMetadata AsFile => (FileMetadata)this;
	}

	public class FolderMetadata : Metadata
	{
		public FolderMetadata(string name) : base(name)
		{
		}
	}

	public class FileMetadata : Metadata
	{
		public FileMetadata(string name, ulong size) : base(name)
		{
			Size = size;
		}

		public ulong Size { get; }
	}
}
