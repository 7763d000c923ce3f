/*
 * Holds one parameter value together with a list of parameter names it applies to. Its Equals and
 * GetHashCode work over that list and that value, and DataProviderContext calls them when it
 * compares or hashes itself.
 */
using System;
using System.Collections;

namespace BusinessObjects.Publisher.DynamicRecipients.Internal
{
	public class RecipientFilter : IRecipientFilter
	{
		#region IRecipientFilter Members

        public RecipientFilter()
        {
            this.names = new ArrayList();
        }
        /// <summary>
        /// Starts the names list with the single given name, which may be null because ArrayList
        /// accepts null entries.
        /// </summary>
        public RecipientFilter(string _name, string _value)
        {
            this.names = new ArrayList();
            this.names.Add(_name);
            this.Value = _value;
        }
		// Properties
        public IList ParameterNames
        {
            get
            {
                return this.names;
            }
        }
		
        public string ParameterValue
        {
            get
            {
                return this.Value;
            }
            set
            {
                this.Value = value;
            }
        }
		
		// Fields
        private ArrayList names;
        private string Value;

		#endregion

        #region Equals() and GetHashCode() methods
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            if (obj is RecipientFilter == false)
                return false;

            RecipientFilter param = (RecipientFilter)obj;

            if (!((param.names == null ? this.names == null : param.names.Equals(this.names)) &&
                (param.Value == null ? this.Value == null : param.Value.Equals(this.Value))))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // The names list needs no null check because both constructors create it and nothing
            // reassigns it, while a null value adds 0.
            int hash = this.names.GetHashCode() + (this.Value == null ? 0 : this.Value.GetHashCode());
            return hash;
        }
        #endregion
    }
}
