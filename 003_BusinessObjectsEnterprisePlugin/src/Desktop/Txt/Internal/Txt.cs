/*
 * Defines the plain-text content type: a schedulable content object whose base is constructed with
 * 0 and the MIME type "text/plain", and which adds no members of its own.
 */
using System;

using BusinessObjects.Enterprise.Exception;
using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Tracing;
using BusinessObjects.Enterprise.Plugin.Desktop.Common.Internal;
using BusinessObjects.Enterprise.Properties;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Txt.Internal
{
    using System;
    using BusinessObjects.Enterprise.Plugin.Desktop.Common.Internal;

    internal sealed class Txt: BaseSchedulableContentObject, ITxt
    {
        internal Txt():
            base(0, "text/plain")
		{
		}
    }
}
