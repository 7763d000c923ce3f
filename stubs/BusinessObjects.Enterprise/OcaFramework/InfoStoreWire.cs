// Stand-in for the SDK's wire types of the InfoStore (BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore): the new
// record of an object being created, and the record of a loaded one.
using Cms;

namespace BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore
{
    public partial class ObjectID_Ex
    {
        internal readonly CmsBag Record;

        internal ObjectID_Ex( CmsBag record ) { Record = record; }

        public int ID { get { return (int)Record["SI_ID"]; } }
        public string CUID { get { return (string)Record["SI_CUID"]; } }
    }

    public partial class info_wire_ob3
    {
        internal readonly CmsBag Record;

        internal info_wire_ob3( CmsBag record ) { Record = record; }
    }
}
