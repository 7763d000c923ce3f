/*
 * Holds the inputs a dynamic-recipient data provider receives for a request: document ID,
 * enterprise session, source name, generic parameter, recipient filter and locale.
 * EqualsIgnoreFilter compares every field except the recipient filter. Equals runs that check and
 * then also compares the filter. GetHashCode sums the same fields that Equals compares, hashing
 * the session through its string form.
 */
using System;
using CrystalDecisions.Enterprise;
using System.Globalization;

namespace BusinessObjects.Publisher.DynamicRecipients.Internal
{
	public class DataProviderContext : IDataProviderContext
	{
		// Methods
        public DataProviderContext(CultureInfo locale_)
        {
            this.locale = locale_;
        }

        public DataProviderContext(int documentID_, EnterpriseSession enterpriseSession_, RecipientFilter recipientFilter_, CultureInfo locale_)
        {
            this.documentID = documentID_;
            this.enterpriseSession = enterpriseSession_;
            this.locale = locale_;
            this.recipientFilter = recipientFilter_;
        }

		// Properties
        public int DocumentID
        {
            get
            {
                return this.documentID;
            }
            set
            {
                this.documentID = value;
            }
        }

        public EnterpriseSession EnterpriseSession
        {
            get
            {
                return this.enterpriseSession;
            }
            set
            {
                this.enterpriseSession = value;
            }
        }

        public string SourceName
        {
            get
            {
                return this.dataProviderName;
            }
            set
            {
                this.dataProviderName = value;
            }
        }
		
        public string GenericParameter
        {
            get
            {
                return this.generaicParameter;
            }
            set
            {
                this.generaicParameter = value;
            }
        }
		
        /// <summary>
        /// Has no setter, so the locale can only be chosen through a constructor.
        /// </summary>
        public CultureInfo Locale
        {
            get
            {
                return this.locale;
            }
        }
		
        public IRecipientFilter RecipientFilter
        {
            get
            {
                return this.recipientFilter;
            }
            set
            {
                this.recipientFilter = value;
            }
        }
		
		// Fields
        private int documentID;
        private EnterpriseSession enterpriseSession;
        private IRecipientFilter recipientFilter;
        private string dataProviderName;
        private string generaicParameter;
        private CultureInfo locale;
        public bool EqualsIgnoreFilter(object obj)
        {
            // A match by reference returns true at once, while any object that is not a
            // DataProviderContext, including null, fails the type check and returns false.
            if (this == obj)
                return true;
            if (obj is DataProviderContext == false)
                return false;

            DataProviderContext context = (DataProviderContext)obj;

            if ( context.documentID != this.documentID) return false;
            // Two sessions match when both are null, when Equals holds, or when both are non-null
            // and their ToString results are equal.
            if ( !((context.enterpriseSession == null ? this.enterpriseSession == null : context.enterpriseSession.Equals(this.enterpriseSession)) || 
                     (context.enterpriseSession != null && this.enterpriseSession != null &&
                     context.enterpriseSession.ToString().Equals(this.enterpriseSession.ToString()))))return false;
            if ((context.dataProviderName == null ? this.dataProviderName == null : context.dataProviderName.Equals(this.dataProviderName)) == false) return false;
            if ((context.generaicParameter == null ? this.generaicParameter == null : context.generaicParameter.Equals(this.generaicParameter)) == false) return false;
            if ( !(context.locale == null ? this.locale == null : context.locale.Equals(this.locale)) ) return false;

            return true;
        }
        public override bool Equals(object obj)
        {
            if (this.EqualsIgnoreFilter(obj) == false)
                return false;

            // This cast cannot fail, because EqualsIgnoreFilter returned true only for the same
            // reference or for another DataProviderContext.
            DataProviderContext context = (DataProviderContext)obj;
            // The filter comparison uses the filter object's own Equals, which for RecipientFilter
            // compares its names list and its value.
            if ((context.recipientFilter == null ? this.recipientFilter == null : context.recipientFilter.Equals(this.recipientFilter)) == false) return false;

            return true;
        }
        public override int GetHashCode()
        {
            // Field hashes are summed in the default unchecked context, so an overflow wraps
            // instead of throwing; for example, document ID 7 with every other field null hashes
            // to 7.
            int hash = this.documentID;
            hash += (this.enterpriseSession == null ? 0 : enterpriseSession.ToString().GetHashCode());
            hash += (this.recipientFilter == null ? 0 : recipientFilter.GetHashCode());
            hash += (this.dataProviderName == null ? 0 : dataProviderName.GetHashCode());
            hash += (this.generaicParameter == null ? 0 : generaicParameter.GetHashCode());
            hash += (this.locale == null ? 0 : locale.GetHashCode());

            return hash;
        }
    }

}
