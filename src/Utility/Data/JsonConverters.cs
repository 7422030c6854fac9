using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using devDept.Eyeshot;
using devDept.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// Writes a point or vector (Point3D and the types derived from it) as [X, Y, Z] and reads it
	/// back as the declared type.
	/// </summary>
	public class IVertexConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) => typeof(Point3D).IsAssignableFrom(objectType);

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var p = (Point3D)value;
			writer.WriteStartArray();
			writer.WriteValue(p.X);
			writer.WriteValue(p.Y);
			writer.WriteValue(p.Z);
			writer.WriteEndArray();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;
			var a = JArray.Load(reader);
			return Activator.CreateInstance(objectType, (double)a[0], (double)a[1], (double)a[2]);
		}
	}

	/// <summary>
	/// TextureMappingData has no parameterless constructor: it is written as the arguments of its
	/// constructor and created from them.
	/// </summary>
	public class TextureMappingDataCreationConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) => objectType == typeof(TextureMappingData);

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var t = (TextureMappingData)value;
			serializer.Serialize(writer, new JObject
			{
				{ nameof(t.MappingType), JToken.FromObject(t.MappingType, serializer) },
				{ nameof(t.ScaleX), t.ScaleX },
				{ nameof(t.ScaleY), t.ScaleY },
				{ nameof(t.Min), JToken.FromObject(t.Min, serializer) },
				{ nameof(t.Max), JToken.FromObject(t.Max, serializer) },
				{ nameof(t.Transformation), t.Transformation == null ? JValue.CreateNull() : JToken.FromObject(t.Transformation, serializer) }
			});
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;
			var o = JObject.Load(reader);
			return new TextureMappingData(
				o[nameof(TextureMappingData.MappingType)].ToObject<textureMappingType>(serializer),
				(double)o[nameof(TextureMappingData.ScaleX)],
				(double)o[nameof(TextureMappingData.ScaleY)],
				o[nameof(TextureMappingData.Min)].ToObject<Point3D>(serializer),
				o[nameof(TextureMappingData.Max)].ToObject<Point3D>(serializer),
				o[nameof(TextureMappingData.Transformation)].ToObject<Transformation>(serializer));
		}
	}

	/// <summary>Writes an image as the Base64 text of its PNG encoding.</summary>
	public class ImagePngStringConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) => typeof(Image).IsAssignableFrom(objectType);

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			using (var ms = new MemoryStream())
			{
				((Image)value).Save(ms, ImageFormat.Png);
				writer.WriteValue(Convert.ToBase64String(ms.ToArray()));
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;
			// A Bitmap needs its stream for as long as it lives, so the stream is left open.
			return new Bitmap(new MemoryStream(Convert.FromBase64String((string)reader.Value)));
		}
	}
}
