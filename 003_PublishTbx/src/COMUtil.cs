/*
 * Fully releases a COM object by calling ReleaseComObject until its reference count reaches zero;
 * null and non-COM objects are left alone.
 */
using System;
using System.Runtime.InteropServices;

namespace PublishTbx
{
    class COMUtil
    {
        public static void ReleaseObject(Object objectContext)
        {
            if (objectContext != null)
            {
                if (Marshal.IsComObject(objectContext))
                    while (Marshal.ReleaseComObject(objectContext) > 0) { }
            }
        }
    }
}
