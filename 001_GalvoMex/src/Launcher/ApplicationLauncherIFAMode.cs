/*
 * Fills a launch request from already de-escaped arguments, taking the verb from the second
 * argument and the target path from the third. The path is converted to its UNC form when
 * possible, and the argument is left empty. A missing argument or other error is traced together
 * with the full command line, and false is returned so Launch sends nothing.
 */
using System;
using ElrovanWindow.Trace.Properties;
using GalvoMex;
using ELROVAN.IPCMessaging.Messages;
using ELROVAN.FileSystem;

namespace Launcher
{
    /// <summary>
    /// Implementation of ApplicationLauncher class for handling _de-escaped_ command line arguments
    /// </summary>
    class ApplicationLauncherIFAMode : ApplicationLauncher
    {
        // Indexes for _de-escaped_ command line arguments
        private const int ARGINDEX_VERB = 1;            // "edit" or "open"
        private const int ARGINDEX_COMMAND = 2;         // "P:\www\index.html"

        protected override bool FillLaunchRequest(IPCLaunchRequestMessage plr)
        {
            var returnValue = false;
            try
            {
                // Returns the input unchanged when the file does not exist or the network lookup
                // fails.
                string uncPath = UncHelper.NetGetUniversalName(_args[ARGINDEX_COMMAND]);

                plr.ExecutablePath = uncPath;
                plr.Verb = _args[ARGINDEX_VERB];
                plr.Argument = string.Empty;
                returnValue = true;

            }
            catch (Exception e)
            {
                // returnValue stays false here, so no request is sent.
                Tracer.TraceError(Resources.Launcher_UnableToParseCommandLine + Environment.CommandLine + ". Error: " + e.Message);
            }

            return returnValue;
        }
    }
}
