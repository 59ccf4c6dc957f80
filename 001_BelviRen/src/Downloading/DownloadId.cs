/*
 * Identifies a download by a type and an id, written as "Type_Id" for use as a settings section
 * name, with value equality over both parts.
 */
namespace BelviRen.Downloading
{
	public class DownloadId
	{
		public string Type { get; set; }
		public string Id { get; set; }

		public DownloadId(string type, string id)
		{
			Type = type;
			Id = id;
		}

		public static implicit operator string(DownloadId downloadId)
		{
			return downloadId.ToString();
		}

		public override string ToString()
		{
			return Type + "_" + Id;
		}

		/// <summary>
		/// Splits at the first underscore, so "video_12_a" gives Type "video" and Id "12_a".
		/// Returns null when the underscore is missing, first or last, as in "video", "_12" or
		/// "video_".
		/// </summary>
		public static DownloadId FromString(string str)
		{
			var indexOf_ = str.IndexOf('_');
			if (indexOf_ <= 0 || indexOf_ >= str.Length - 1)
				return null;
			return new DownloadId(str.Substring(0, indexOf_), str.Substring(indexOf_ + 1));
		}

		protected bool Equals(DownloadId other)
		{
			return string.Equals(Type, other.Type) && string.Equals(Id, other.Id);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((DownloadId)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return ((Type != null ? Type.GetHashCode() : 0) * 397) ^ (Id != null ? Id.GetHashCode() : 0);
			}
		}
	}
}
