// Stand-in for ExitGames.Client.Photon.Hashtable, Photon's property table (the Photon library is not available here).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		// As in Photon, a missing key reads as null instead of throwing.
		public new object this[object key]
		{
			get { object value; return TryGetValue(key, out value) ? value : null; }
			set { base[key] = value; }
		}
	}
}
