using System;
using System.Collections.Generic;
using GalvoMex;
using ELROVAN.IPCMessaging.Messages;
using ElrovanWindow.Trace.Properties;

namespace Launcher
{
    /// <summary>
    /// Implementation of ApplicationLauncher class for handling semi-raw ( link-file specific (/X)) command line arguments
    /// </summary>
    class ApplicationLauncherLnkMode : ApplicationLauncher
    {
        /// <summary>
        /// Index 0 is skipped; arguments from index 1 on are used.
        /// </summary>
        private const int ARGINDEX_EXECUTABLEPATH = 1;
        private const int ARGINDEX_ARGUMENTS = 2;
        private const int ARGINDEX_WORKINGDIR = 3;

        /// <summary>
        /// The named NEWCOMMAND argument takes precedence over positional arguments; with neither
        /// present nothing is sent.
        /// </summary>
        protected override bool FillLaunchRequest(IPCLaunchRequestMessage plr)
        {
            var returnValue = false;
            char characterRepalced = default(char);
            string strArg = "";
            string strS = "";
            string strCharacterReplaced = "";
            if (CommandLineOperations.ArgumentAvailable(IPCMessageConst.NEWCOMMAND))
            {
                strArg = CommandLineOperations.GetArgumentValue(IPCMessageConst.NEWCOMMAND);
                strCharacterReplaced = CommandLineOperations.GetArgumentValue(IPCMessageConst.CHARITEMREPLACED);
                strS = CommandLineOperations.GetArgumentValue(IPCMessageConst.WORKINGDIR);
                plr.ExecutablePath = UnMaskEnvironmentVariables(strArg);
                Tracer.TraceDebug(Resources.Launcher_ExecutablePath, plr.ExecutablePath);
                // Character 160 stands in for '%' on the command line, so it is put back here
                // before the argument is passed on.
                characterRepalced = Convert.ToChar(160);
                plr.Argument = strCharacterReplaced.Replace(characterRepalced, '%');
                Tracer.TraceDebug(Resources.Launcher_Argument, plr.Argument);
                plr.WorkingDirectory = UnMaskEnvironmentVariables(strS);
                Tracer.TraceDebug(Resources.Launcher_WorkingDir, plr.WorkingDirectory);
                plr.UseShellExecute = true;
                returnValue = true;
            }
            else if (_args.Count > 1)
            {
                // In this branch the arguments are read by position.
                plr.ExecutablePath = UnMaskEnvironmentVariables(_args[ARGINDEX_EXECUTABLEPATH]);

                if (_args.Count > 2)
                {
                    plr.Argument = _args[ARGINDEX_ARGUMENTS];
                }

                if (_args.Count > 3)
                {
                    plr.WorkingDirectory = UnMaskEnvironmentVariables(_args[ARGINDEX_WORKINGDIR]);
                }

                returnValue = true;
            }
            return returnValue;
        }
        //Unmask the environment variable if have any used on command line used in command line eg: %SystemDriver% which need to unmask in working directory
        /// <summary>
        /// This will cehcked if we have any environment variable in the command line arguments like "%SystemDriver%"
        /// then it will unmask it eg. "%SystemDriver%/Program Files/Text Editor/textedor.exe/" will unmask in
        /// "C:/Program Files/Text Editor/texteditor.exe/".
        /// </summary>
        /// <param name="path">Command line argument</param>
        /// <returns>Return processed command line argument.</returns>
        private static string UnMaskEnvironmentVariables(string path)
        {
            string directoryName = "";
            string strPathSeperator = @"%";
            List<string> directoryList = new List<string>();
            string returnValue = "";
            try
            {
                foreach (string item in path.Split('\\'))
                {
                    directoryName = item;
                    char c = Convert.ToChar(160);
                    strPathSeperator = c.ToString();
                    if (directoryName.StartsWith(strPathSeperator))
                    {
                        if (directoryName.EndsWith(strPathSeperator))
                        {
                            // A segment holding just one character 160 also starts and ends with
                            // it, and Substring(1, -1) then throws into the catch.
                            directoryName = string.Format((Resources.VDX_TranslateEnvironment), directoryName.Substring(1, directoryName.Length - 2));
                        }
                    }
                    directoryList.Add(directoryName);
                    returnValue = String.Join("\\", directoryList.ToArray());
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceError(ex.Message);
                returnValue = "";
            }

            return returnValue;
        }
    }
}
