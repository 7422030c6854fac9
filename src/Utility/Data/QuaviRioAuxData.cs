using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// Side data written with an exported mesh: what the file holds, its landmarks, its textures
	/// and the licence it was made under.
	/// </summary>
	public abstract class QuaviRioAuxData : ICloneable
	{
		public FileKind FileKind;
		public string LicenseID;
		public AuxMetrics Metrics;
		public TextureInfo FootTextureInfo;
		public TextureInfo TextureInfo;
		public List<TextureInfo> TextureInfos;

		public abstract object Clone();

		/// <summary>
		/// Deep copy through the JSON the object is written as, so the copy shares nothing with
		/// this one.
		/// </summary>
		protected T RecursiveClone<T>() where T : QuaviRioAuxData => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(this));
	}
}
