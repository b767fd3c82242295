/*
 * Immutable, serialisable pair of a keyword's Guid and its name.
 */
using System;

namespace ModelCoreWrapper
{
	[Serializable()]
	public struct MetadataKeywordLibraryEntry
	{
		private readonly Guid m_uuid; 

		private readonly string m_name; 

		public Guid UUID 
		{
			get
			{
				return m_uuid; 
			}
		}

		public string Name 
		{
			get
			{
				return m_name;
			}
		}

		public MetadataKeywordLibraryEntry(Guid argUuid, string argName)
		{
			m_uuid = argUuid;

			m_name = argName;
		}

		public override int GetHashCode()
		{
			// The name hash is shifted left by two before the XOR with the Guid hash; Name must be
			// non-null, so a default entry with no name throws here.
			var hash = Name.GetHashCode() << 2;
			hash = UUID.GetHashCode() ^ hash;
			return hash;
		}
	}
}
