/*
 * Loads a named assembly and creates a data provider from it by full class name. It throws
 * DataProviderClassNotFound for a blank class name and wraps any load or cast failure in the same
 * exception.
 */
using System;
using System.Reflection;

namespace BusinessObjects.Publisher.DynamicRecipients.Internal
{
	public class DataProviderFactory
	{
		public static IDataProvider GetDataProvider(string AssemblyName, string FullClassName)
		{
			if(FullClassName == null || FullClassName.Trim().Length < 1)
				throw new PublishingException.DataProviderClassNotFound(FullClassName, new Exception()); 
			IDataProvider dataProvider = null;
			try
			{
				Assembly assembly  = Assembly.Load(AssemblyName);
				dataProvider = (IDataProvider)(assembly.CreateInstance(FullClassName));
			}
			catch(Exception e)
			{
				throw new PublishingException.DataProviderClassNotFound(FullClassName, e);
			}
			return dataProvider;
		}
	}
}
