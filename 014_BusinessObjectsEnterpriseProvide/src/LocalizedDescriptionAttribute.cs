using System;
using System.ComponentModel;

namespace BusinessObjects.Enterprise.Providers
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedDescriptionAttribute : DescriptionAttribute 
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the LocalizedDescriptionAttribute class.
		/// </summary>
		public LocalizedDescriptionAttribute() : base () 
		{
		}

		/// <summary>
		/// Initializes a new instance of the LocalizedDescriptionAttribute class.
		/// </summary>
		/// <param name="id">Use to initialize the base class description string.</param>
		public LocalizedDescriptionAttribute (string id) : base () 
		{
			// The id is looked up when the attribute is built, and the localized text becomes the
			// description.
			string localString = ResourceMgr.GetString(id);
			DescriptionValue = localString;
		}

		#endregion

        #region Properties

        /// <summary>
        /// Reports the DescriptionAttribute type as its TypeId, so an AttributeCollection treats it
        /// as the same kind of attribute and keeps only one of the two.
        /// </summary>
        public override object TypeId 
		{
			get 
			{
                return typeof(DescriptionAttribute);
			}
		}

        #endregion
    }
}
