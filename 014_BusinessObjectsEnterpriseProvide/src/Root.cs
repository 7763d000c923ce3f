/*
 * Holds an integer item ID, which is -1 when none is given. Every set of ItemID raises
 * RootChanged, even when the value is unchanged. The event's backing field is not serialized, so a
 * deserialized instance starts with no subscribers.
 */
using System;

namespace BusinessObjects.Enterprise.Providers 
{
    [Serializable()]
    public class Root 
    {
        private int    m_id   = -1;

        public Root()
        {
            m_id = -1;
        }

        public Root(int id)
        {
            m_id = id;
        }

        [field: NonSerialized]
        internal event EventHandler RootChanged;

        #region Publics
        public int ItemID
        {
            get 
            {
                return m_id; 
            }
            set 
            {
                m_id = value;

                if ( RootChanged != null ) 
                {
                    RootChanged( this, EventArgs.Empty );
                }
            }
        }
        #endregion

        #region .NET Overrides
        public override string ToString()
        {
            return m_id.ToString();
        }
        #endregion
    }
}
