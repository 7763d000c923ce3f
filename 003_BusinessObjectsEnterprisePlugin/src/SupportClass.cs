using System.Collections;

/// <summary>
/// Collection helpers of the conversion from Java.
/// </summary>
public class SupportClassPLUGINS
{
	public class ICollectionSupport
	{
		/// <summary>
		/// The elements of the collection, in its order.
		/// </summary>
		public static object[] ToArray(ICollection c)
		{
			object[] array = new object[c.Count];
			c.CopyTo(array, 0);
			return array;
		}

		/// <summary>
		/// Removes the element from a list; false when the collection is no list or does not hold it.
		/// </summary>
		public static bool Remove(ICollection c, object element)
		{
			IList list = c as IList;
			if (list == null || !list.Contains(element))
				return false;
			list.Remove(element);
			return true;
		}
	}
}
