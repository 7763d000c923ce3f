/*
 * Names an object's local files and holds a file's untyped name and size.
 */
using System;
namespace BusinessObjects.Enterprise.Biar
{
	public class Files
	{

		/// <summary>
		/// Keeps the last three digits of "00"+n: n 7 gives cuid.007, n 12 gives cuid.012.
		/// </summary>
		internal static string GetNthLocalFilename(string cuid, int n)
		{
			string first = "00" + System.Convert.ToString(n);
			first = first.Substring ( (first.Length-3), (first.Length - (first.Length - 3) ));
			
			return (cuid + "." + first);
		}
	}
	
	public class FileValue {
		
		private object name = null;
		private object size = null;
		
		public virtual object Name {
			get {
				return (name);
			}
			set {
				name = value;
			}
		}
		public virtual object Size {
			get {
				return (size);
			}
			set {
				size = value;
			}
		}
	}
}
