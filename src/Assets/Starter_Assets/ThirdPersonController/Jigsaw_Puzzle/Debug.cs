/*
 * Declares an empty Debug class in the AssemblyCSharp namespace.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class Debug
	{
		public Debug ()
		{
		}
	}
}
