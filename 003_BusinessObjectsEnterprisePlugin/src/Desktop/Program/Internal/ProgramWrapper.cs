/*
 * Runs a .NET class in its own process. The arguments are a logon token, an object id, a type name
 * and any further arguments for the program. It loads the type, checks that it implements
 * IRunnable, creates an instance, and then builds only the services its RunFlags ask for. The
 * program InfoObject needs the InfoStore, and the InfoStore needs the session, so requesting the
 * object implies the other two. Every failure prints a message and exits with code 1, and the last
 * step calls Run.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Program.Internal
{
	using System;
	using RE = Enterprise.Exception.SDKException;
	using IEnterpriseSession = Enterprise.Framework.IEnterpriseSession;
	using ISessionMgr = Enterprise.Framework.ISessionMgr;
	using Factory = Enterprise.Framework.Factory;
	using IInfoObject = Enterprise.Infostore.IInfoObject;
	using IInfoStore = Enterprise.Infostore.IInfoStore;
	using IInfoObjects = Enterprise.Infostore.IInfoObjects;
	
	internal class ProgramWrapper
	{
		[STAThread]
		public static void  Main(System.String[] args)
		{
			// At least three arguments are required. For example, ["tok","42","My.Type","a","b"]
			// gives token "tok", id "42", type "My.Type" and pass-through arguments ["a","b"].
			if (args.Length < 3)
			{
				System.Console.Out.WriteLine("Internal error.");
				System.Environment.Exit(1);
			}
			
			System.String token = args[0];
			System.String id = args[1];
			System.String programClass = args[2];
			System.String[] passArgs = new System.String[args.Length - 3];
			Array.Copy(args, 3, passArgs, 0, args.Length - 3);
			
			System.Type type = null;
			
			try
			{
				// Type.GetType returns null for a name it cannot resolve. IsAssignableFrom(null)
				// is false, so such a name reaches the IRunnable message below.
				type = System.Type.GetType(programClass);
			}
			catch (System.Exception ex)
			{
				System.Console.Out.WriteLine("Could not load main class " + programClass);
				System.Console.Out.WriteLine(ex);
				System.Environment.Exit(1);
			}
			
			if (!(typeof(IRunnable).IsAssignableFrom(type)))
			{
				System.Console.Out.WriteLine("Program does not implement \"IRunnable\", which is required to run.");
				System.Environment.Exit(1);
			}
			
			IRunnable runnable = null;
			
			try
			{
				runnable = (IRunnable) System.Activator.CreateInstance(type);
			}
			catch (System.Exception ex)
			{
				System.Console.Out.WriteLine("Could not instantiate " + programClass);
				System.Console.Out.WriteLine(ex);
				System.Environment.Exit(1);
			}
			
			// Each flag is tested by masking RunFlags and comparing the result with that flag, so
			// several flags can be combined.
			bool needSession = (runnable.RunFlags & RunFlags.NeedEnterpriseSession) == RunFlags.NeedEnterpriseSession;
			bool needInfoStore = (runnable.RunFlags & RunFlags.NeedInfoStore) == RunFlags.NeedInfoStore;
			bool needIO = (runnable.RunFlags & RunFlags.NeedProgramInfoObject) == RunFlags.NeedProgramInfoObject;
			
			IEnterpriseSession session = null;
			
			// A logon is needed whenever any of the three flags is set, because the later steps
			// read from the session.
			if (needSession || needInfoStore || needIO)
			{
				try
				{
					ISessionMgr sessionManager = Factory.GetSessionMgr();
					session = sessionManager.LogonWithToken(token);
				}
				catch (RE e)
				{
					System.Console.Out.WriteLine("Could not log on with token.");
					System.Console.Out.WriteLine(e);
					System.Environment.Exit(1);
				}
			}
			
			IInfoStore infoStore = null;
			
			if (needInfoStore || needIO)
			{
				try
				{
					infoStore = (IInfoStore) session.GetService("InfoStore");
				}
				catch (RE e)
				{
					System.Console.Out.WriteLine("Could not get InfoStore.");
					System.Console.Out.WriteLine(e);
					System.Environment.Exit(1);
				}
			}
			
			IInfoObject io = null;
			
			if (needIO)
			{
				try
				{
					int objectId;
					// The id must parse as an int, and only the parsed number is placed in the
					// query. A value such as "abc" exits here.
					if (!System.Int32.TryParse(id, out objectId))
					{
						System.Console.Out.WriteLine("Error querying for the program InfoObject.");
						System.Environment.Exit(1);
					}
					
					System.String query = System.String.Format("SELECT * FROM CI_INFOOBJECTS,CI_APPOBJECTS WHERE SI_ID='{0}'", objectId);
					IInfoObjects ios = infoStore.Query(query);
					
					// Anything other than exactly one result, whether zero or several, is treated
					// as an error.
					if (ios.ResultSize != 1)
					{
						System.Console.Out.WriteLine("Error querying for the program InfoObject.");
						System.Environment.Exit(1);
					}
					
					io = (IInfoObject) ios[0];
				}
				catch (RE e)
				{
					System.Console.Out.WriteLine("Error retrieving the program InfoObject.");
					System.Console.Out.WriteLine(e);
					System.Environment.Exit(1);
				}
			}
			
			try
			{
				// Run gets the raw id string and the pass-through arguments. The session,
				// InfoStore and InfoObject may each be null when not requested. Only SDKException
				// is caught here.
				runnable.Run(id, passArgs, session, infoStore, io);
			}
			catch (RE e)
			{
				System.Console.Out.WriteLine("Error running the program.");
				System.Console.Out.WriteLine(e);
				System.Environment.Exit(1);
			}
		}
	}
}
