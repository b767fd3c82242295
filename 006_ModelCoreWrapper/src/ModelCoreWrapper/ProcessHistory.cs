/*
 * Immutable, serialisable record of when processing happened and the URL string tied to it, both
 * set once through the constructor.
 */
using System;

namespace ModelCoreWrapper
{
	[Serializable]
	public struct ProcessHistory
	{
		private readonly DateTime m_processDate;

		private readonly string m_url;

		public DateTime ProcessDate
		{
			get
			{
				return m_processDate;
			}
		}

		public string Url
		{
			get
			{
				return m_url;
			}
		}

		public ProcessHistory(DateTime argProcessDate, string argUrl)
		{
			m_processDate = argProcessDate;
			m_url = argUrl;
		}
	}
}
