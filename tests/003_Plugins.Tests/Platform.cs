using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Properties.Internal;

// the tests share one CMS and one collection of new objects: they run one at a time
[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

/// <summary>the platform's part: a logged-on InfoStore that creates, commits and reloads objects</summary>
static class Platform
{
    public static readonly IEnterpriseSession Session = Factory.GetSessionMgr().Logon( "Administrator", "", "localhost", "secEnterprise" );
    public static readonly IInfoStore Store = (IInfoStore)Session.GetService( "InfoStore" );

    static IInfoObjects s_new;

    /// <summary>a new object of the ProgID, as its plug-in's interface; committed by the next Commit</summary>
    public static T Create<T>( string progId, int parentId, string title = "test" )
    {
        s_new = s_new ?? Store.NewInfoObjectCollection();
        IInfoObject o = s_new.Add( progId );
        o.ParentID = parentId;
        o.Title = title;
        return (T)o;
    }

    public static void Commit()
    {
        Store.Commit( s_new );
        s_new = null;
    }

    /// <summary>the object as a new query finds it</summary>
    public static T Reload<T>( object o )
    {
        return (T)Store.Query( "SELECT * FROM CI_INFOOBJECTS, CI_SYSTEMOBJECTS WHERE SI_ID=" + ( (IInfoObject)o ).ID )[0];
    }

    /// <summary>an administrative request, as an admin tool makes it: ids to add to or remove from a membership</summary>
    public static void Request( object o, int requestId, params int[] ids )
    {
        PropertyBag bag = ( (PropertyBag)( (IInfoObject)o ).Properties ).addItem( requestId, null, 0 ).PropertyBag;
        foreach ( int id in ids )
            new PropertyArrayHelper( bag, PropertyIds.SI_TOTAL ).Add( id );
    }

    public static int Id( object o ) { return ( (IInfoObject)o ).ID; }
}
