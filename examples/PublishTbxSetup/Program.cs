/*
 * Command-line driver for PublishService. "publish" with ten more values passes them in order to
 * PublishGPServiceFromMSI and prints the string it returns. "remove" calls RemoveGPService and
 * then prints the Errors text the service collected.
 */
using System;
using PublishTbx;

namespace PublishTbxSetup
{
    /// <summary>
    /// Does the Windows installer's part: calls PublishService as setup would, and prints what it reports.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            PublishService service = new PublishService();
            // The exit code is 0 whenever the verb and count match, even if the service reports an
            // error. Only a wrong verb or argument count gives 1.
            if (args.Length == 11 && args[0] == "publish")
            {
                Console.Write(service.PublishGPServiceFromMSI(args[1], args[2], args[3], args[4], args[5],
                    args[6], args[7], args[8], args[9], args[10]));
                return 0;
            }
            if (args.Length == 3 && args[0] == "remove")
            {
                service.RemoveGPService(args[1], args[2], true);
                Console.Write(service.Errors);
                return 0;
            }
            Console.Error.WriteLine("usage: PublishTbxSetup publish <server> <service> <toolbox> <agsRootDir> " +
                "<virtualOutputDir> <user> <pwd> <executionType> <uiLevel> <usageTimeout>");
            Console.Error.WriteLine("       PublishTbxSetup remove <server> <service>");
            return 1;
        }
    }
}
