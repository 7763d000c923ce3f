// Stand-in for the SDK's property: a live view of one named value of a CMS record.
using System;
using BusinessObjects.Enterprise.Properties;
using Cms;

namespace BusinessObjects.Enterprise.Lib.Properties
{
    public partial class Property : IProperty
    {
        readonly PropertyBag m_owner;
        readonly string m_name;

        internal Property( PropertyBag owner, string name )
        {
            m_owner = owner;
            m_name = name;
        }

        public string Name { get { return m_name; } }

        public int Flags { get { return m_owner.Record.GetFlags( m_name ); } }

        /// <summary>the value; a nested record comes back as a PropertyBag</summary>
        public object Value
        {
            get
            {
                object v = m_owner.Record[m_name];
                CmsBag inner = v as CmsBag;
                return inner == null ? v : new PropertyBag( inner ) { Encrypter = m_owner.Encrypter };
            }
            set { m_owner.SetProperty( m_name, value ); }
        }

        public string String { get { return Value == null ? null : Value.ToString(); } }
        public int Int { get { return Convert.ToInt32( Value ); } }
        public bool Boolean { get { return Convert.ToBoolean( Value ); } }
        public DateTime Date { get { return Convert.ToDateTime( Value ); } }
        public PropertyBag PropertyBag { get { return Value as PropertyBag; } }
    }
}
