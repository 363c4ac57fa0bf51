/*
 * Bundles a star's index, class number, rating, name and its array of connections.
 */
using UnityEngine;

namespace HelperClasses
{
	public class ConnectionsInfo {

		public int index;
		public int classnumber = 2;
		public float rating = 250.0f;
		public string starName = "unnamed";
		public Connection[] connections = new Connection[0];
	}
}
