using System;
using ESRI.ArcGIS.SOLTAZO.Editor;

namespace EditorStrings
{
    /// <summary>
    /// Prints a few of the editor's UI strings through its strongly-typed resource class.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine(SOLTAZOFeatureInspectorStrings.SOLTAZOEditor_SOLTAZOToolbar_Caption);
            Console.WriteLine(SOLTAZOFeatureInspectorStrings.SOLTAZOEditor_Authentication_UI_labelusername);
            Console.WriteLine(SOLTAZOFeatureInspectorStrings.SOLTAZOEditor_Authentication_UI_labelpassword);
        }
    }
}
