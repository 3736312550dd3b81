using System.Collections.Specialized;

namespace Obderen.Base
{
	public static class ApplicationContext
	{
		/// <summary>
		///     Use this dictionary for LOCAL per thread object storage
		///     ApplicationContext.LocalContext["MyContextKey"] = "TestData";
		/// </summary>
		public static HybridDictionary LocalContext
		{
			get
			{
				if (localContext == null) localContext = new HybridDictionary();
				return localContext;
			}
		}
		[System.ThreadStatic]
		private static HybridDictionary localContext;
	}
}
