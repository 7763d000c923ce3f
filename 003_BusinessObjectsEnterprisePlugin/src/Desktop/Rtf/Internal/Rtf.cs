namespace BusinessObjects.Enterprise.Plugin.Desktop.Rtf.Internal
{
    using Enterprise.Infostore;
    using Enterprise.Plugin.Desktop.Common.Internal;

    /// <summary> This class represents a custom InfoObject for MS Word Documents.
	/// 
	/// </summary>
	/// <seealso cref="IRtf">
	/// </seealso>
	/// <seealso cref="BaseSchedulableContentObject">
	/// </seealso>
	/// <seealso cref="IRtfContent">
	/// </seealso>
	
	
	internal sealed class Rtf:BaseSchedulableContentObject, IRtf
	{
		/// <summary>
		/// The content is reported with the Word MIME type.
		/// </summary>
		internal Rtf(): base(0, 
			"application/msword")
		{
		    
		}
	}
}
