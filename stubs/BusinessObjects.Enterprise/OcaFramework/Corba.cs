// Stand-in for the platform's bundled CORBA types: the remote object reference and the system exception.
namespace BusinessObjects.ThirdParty.OMG.CORBA
{
    public partial interface Object
    {
    }

    public partial class SystemException : System.Exception
    {
        public SystemException( string message ) : base( message ) { }
    }
}
