/*
 * Describes one table column as a name plus a .NET type, both fixed at construction and exposed
 * read-only. It serializes itself through ISerializable, writing the two values under short keys
 * that the private constructor reads back.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace BusinessObjects.Enterprise.Providers.Data
{
	/// <summary>
	/// A named, typed column of an InfoObject data table.
	/// </summary>
	[Serializable()]
	internal class InfoObjectDataColumn : ISerializable
	{
		#region Implementation Storage

		private string m_columnName;
		private Type m_dataType;

		#endregion

		#region Private Serialization Constants

		[NonSerialized] private const string SER_NAME = "a";
		[NonSerialized] private const string SER_TYPE = "b";

		#endregion

		#region Constructors

		public InfoObjectDataColumn(string columnName, Type dataType)
		{
			m_columnName = columnName;
			m_dataType = dataType;
		}

		/// <summary>
		/// Deserialization constructor; it expects both keys written by GetObjectData and lets the
		/// SerializationInfo getters throw if either is absent.
		/// </summary>
		private InfoObjectDataColumn(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			m_columnName = info.GetString(SER_NAME);
			m_dataType = (Type) info.GetValue(SER_TYPE, typeof(Type));
		} 

		#endregion

		#region ISerializable Members

		/// <summary>
		/// The explicit interface member only forwards to the private method, so the formatter
		/// permission is checked at link time and again on the real work.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		private void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (null == info)
			{
				throw new System.ArgumentNullException("info");
			}

			info.AddValue (SER_NAME, m_columnName);
			info.AddValue (SER_TYPE, m_dataType);
		} // GetObjectData

		#endregion

		#region Public Members

		public string ColumnName 
		{
			get
			{
				return m_columnName;
			}
		}

		public Type DataType
		{
			get
			{
				return m_dataType;
			}
		}

		/// <summary>
		/// Returns the column name, so a column shows up by name wherever it is turned into a
		/// string.
		/// </summary>
		public override string ToString()
		{
			return ColumnName;
		}

		#endregion
	}
}
