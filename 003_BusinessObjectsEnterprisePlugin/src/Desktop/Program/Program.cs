/*
 * Models program objects. IProgram carries a type code and an object for its specific kind, and
 * the binary, Java and script variants share members for file, arguments, working directory and
 * credentials. Passwords can only be written; PasswordSet and PasswordNotEmpty report a password's
 * state without reading it back. IRunnable reports its needs as RunFlags, and Run takes the object
 * ID, args, session, info store and program object.
 */
using System;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.Infostore;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Program
{

	/// <summary>
	/// The codes run from 0 to 3 as plain ints, so they cannot be combined as flags.
	/// </summary>
	public struct CeProgramType_Fields 
	{
		public const int UNDEFINED = 0x0;
		public const int BINARY = 0x1;
		public const int JAVA = 0x2;
		public const int SCRIPT = 0x3;
	}

	public interface IProgramGlobal 
	{ 
		bool RunBinaryAndScriptAllowed{get;  set;}
		bool RunJavaAllowed{get;  set;}
		bool JavaImpersonationUsed{get;  set;}
		bool GlobalCredentialsEnabled{get; set;}
		string UserName{get;  set;}
		string Password{ set;}
		bool PasswordSet{get;}
		bool PasswordNotEmpty{get;}
	}

	public interface IProgram 
	{ 
		int ProgramType{get; set;}
		object ProgramInterface{get;}
		string ResultMIMEType {get;}
		byte[] ResultByteStream {get;}
	} 

	public interface IBinaryProgram 
	{ 
		string File{set;}
		string FileName{get;}
		string[] FileNames{get;}
		string Args{get; set;}
		string WorkingDir{get; set;}
		string[] EnvironmentVars{get; set;}
		string[] ExternalDependencies{get; set;}
		string UserName{get; set;}
		string Password{set;}
		bool PasswordSet{get;}
		bool PasswordNotEmpty{get;}
		void addFile(string filePath);
	}

	public interface IJavaProgram 
	{ 
		string File{set;}
		string FileName{get;}
		string Args{get; set;}
		string Classpath{get; set;}
		string MainClass{get; set;}
		string WorkingDir{get; set;}
		string UserName{get; set;}
		string Password{set;}
		bool PasswordSet{get;}
		bool PasswordNotEmpty{get;}
	}

	public interface IScriptProgram 
	{ 
		string File{set;	}
		string FileName{get;}
		string Args{get; set;}
		string WorkingDir{get; set;}
		string UserName{get; set;}
		string Password{set;}
		bool PasswordSet{get;}
		bool PasswordNotEmpty{get;}
	}

	public interface IRunnable 
	{ 
		RunFlags RunFlags { get; }
		void Run(string programInfoObjectID, string[] args, IEnterpriseSession enterpriseSession, IInfoStore infoStore, IInfoObject programInfoObject);
	} 

	/// <summary>
	/// Each value is a distinct bit, so values combine: NeedEnterpriseSession | NeedInfoStore gives
	/// 0x3, and None, 0, requests nothing.
	/// </summary>
	[Flags]
	public enum RunFlags
	{
		None = 0x0,
		NeedEnterpriseSession = 0x1,
		NeedInfoStore = 0x2,
		NeedProgramInfoObject = 0x4
	}

}
