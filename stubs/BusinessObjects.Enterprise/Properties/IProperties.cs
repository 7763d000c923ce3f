// Stand-in for the SDK's property interfaces (BusinessObjects.Enterprise.Properties).
using System;
using System.Collections;

namespace BusinessObjects.Enterprise.Properties
{
    public partial interface IProperty
    {
        object Value { get; }
    }

    /// <summary>
    /// a property bag; an id is an int property id (PropertyIds) or a property name
    /// </summary>
    public partial interface IProperties
    {
        IProperty GetProperty( object id );
        void SetProperty( object id, object value );
        /// <summary>adds or replaces a property; a null value adds an empty nested bag</summary>
        IProperty Add( object id, object value, PropertyFlags flags );
    }

    [Flags]
    public enum PropertyFlags
    {
        NONE = 0, NO_FLAG = 0, SUB_OBJECTS_NEEDED = 0x1, MODIFY = 0x2, PASSWORD_FIELD = 0x4, INCLUDE_IN_INFOVIEW_LIST = 0x8,
        ATTRIB_NEW_TIME = 0x10, ATTRIB_MODIFIED_TIME = 0x20, ASSERTION_BIT = 0x40, PROPAGATE_CUD = 0x80, CUD_UPDATE = 0x100,
        Bag = 0x08000000, BAG = 0x08000000
    }

    /// <summary>a collection of elements kept as nested bags of an object</summary>
    public partial interface ISDKSet : ICollection
    {
    }
}
