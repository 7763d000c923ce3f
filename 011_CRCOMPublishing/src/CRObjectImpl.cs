/*
 * Wraps one deserialized service object for COM callers, passing each field straight through and
 * building child wrappers only when asked, so the wrapped object is only read.
 */
using System;

namespace CR_COM_Publishing
{
	/// <summary>
	/// COM view of an object on CrystalReports.com.
	/// </summary>
	public class CRObjectImpl : ICRObject
	{
		private CRPublisherConsumer.CRObject cro;

		public CRObjectImpl(CRPublisherConsumer.CRObject cro)
		{
			this.cro = cro;
		}

		public string getName()
		{
			return cro.Name;
		}

		public string getKind()
		{
			return cro.Kind;
		}

		public string getObjectID()
		{
			return cro.ObjectID;
		}

		public string getParentID()
		{
			return cro.ParentID;
		}

		public string getOwner()
		{
			return cro.Owner;
		}

		public string getDescription()
		{
			return cro.Description;
		}

		public ICRObject[] getChildren()
		{
			// A null Children array gives null, not an empty array; otherwise each call builds
			// fresh wrappers, so three children give a three-element array, and grandchildren are
			// wrapped only when a child's getChildren runs.
			if (cro.Children != null)
			{
				CRObjectImpl[] children = new CRObjectImpl[cro.Children.Length];
				for (int i = 0; i < cro.Children.Length; i++)
				{
					children[i] = new CRObjectImpl(cro.Children[i]);
				}
				return children;
			}
			return null;
		}

		public DateTime getCreateTime()
		{
			return cro.CreateTime;
		}

		public DateTime getLastUpdateTime()
		{
			return cro.LastUpdateTime;
		}
	}
}
