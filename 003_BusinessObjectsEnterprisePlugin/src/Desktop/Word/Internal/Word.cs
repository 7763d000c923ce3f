/*
 * Defines the Word plugin object, a schedulable content object whose base is given the MIME type
 * application/msword.
 */
using BusinessObjects.Enterprise.Plugin.Desktop.Common;
using BusinessObjects.Enterprise.Plugin.Desktop.Common.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Word.Internal{
    internal sealed class Word : BaseSchedulableContentObject, IWord{
		internal Word() : base(0, "application/msword"){}
	}
}
