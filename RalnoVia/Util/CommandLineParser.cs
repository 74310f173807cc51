using System;
using System.Collections;

namespace RalnoVia.Util 
{
    /// <summary>
    /// Parses interesting stuff out of the command line
    /// </summary>
    public class CommandLineParser {
        private ArrayList _delimiters;

        public CommandLineParser() {
            _delimiters = new ArrayList();

            _delimiters.Add("-");
            _delimiters.Add("/");
        }

        public static string[] GetCommandLineArgs() {
            string[] args = Environment.GetCommandLineArgs();

            return args;
        }

        public static string GetCommandLineArgsAsString() {
            string cmdLineArgsString = String.Empty;
            string[] args = Environment.GetCommandLineArgs();

            // If we don't have any arguments, we just return the empty string
            if (args.Length > 1) {
                for (int i = 1; i < args.Length; i++)
                    cmdLineArgsString += "\"" + args[i] + "\" ";
                    // we have to escape these because we cant guarantee that delimiting them will
                    // work (think about a bunch of artists in the iTunes library seperated by ',' or
                    // a bunch of filenames seperated by ' ' )

                cmdLineArgsString = cmdLineArgsString.TrimEnd(" ".ToCharArray());
            }

            return cmdLineArgsString;
        }

        public static Hashtable GetCommandLinePairs() {
            // This method returns the value of the key/value pairs on the command line

            string[] args = Environment.GetCommandLineArgs();

            // args[0] is the program itself; on Mono it is an absolute path, which starts like a switch
            string[] switches = new string[Math.Max(args.Length - 1, 0)];
            Array.Copy(args, 1, switches, 0, switches.Length);
            return GetCommandLinePairsHelper(switches);
        }
        
        public static Hashtable GetCommandLinePairs(string commandLine) {
            // This method returns the value of the key/value pairs on the command line

            ArrayList args = new ArrayList();
            string str = commandLine;

            while (true)
            {
                //skip spaces moving forward
                str = str.TrimStart(" ".ToCharArray());

                if (str == String.Empty)
                    break;

                int strlen;
                int start = 0;
                int end = str.IndexOf(" ", 0);

                if (str[0] == '\"') 
                {
                    //if there are quotes, then move the start position, push in and find the closing quotes
                    start = 1;
                    end = str.IndexOf("\"", 1);
                }

                // find the length of the string
                strlen = end - start;

                //if it wasnt found then take all the characters
                if (end == -1)
                    strlen = str.Length - start;

                //prepare the command line argument
                string cmdLnArg = str.Substring(start, strlen);

                args.Add(cmdLnArg);

                if ((start + strlen + 1) >= str.Length)
                    break;

                //move past the argument
                str = str.Substring(start + strlen + 1);
            }

            //convert to a string array so our current helper function will work
            string[] argsArray = new string[args.Count];

            for (int i = 0; i < args.Count; i++)
                argsArray[i] = (string)args[i];

            return GetCommandLinePairsHelper(argsArray);
        }

        public Hashtable Parse(string[] args) {
            Hashtable cmdLnArgs = new Hashtable();

            for (int i = 0; i < args.Length; i++) {
                string key = args[i];

                // If a parameter/switch starts with a delimiter, we will add it to the return value
                if (StartsWithDelimiter(key)) {
                    key = key.Substring(1);
                    key = key.ToLower();
                    string val = String.Empty;
                    
                    // Our values can be paired sequentially - "/switch Value"
                    if (i < args.Length - 1) {
                        val = args[i + 1];

                        // If the value is in fact a switch, we want to not add it
                        if (StartsWithDelimiter(val))
                            val = String.Empty;
                    }

                    cmdLnArgs.Add(key, val);
                }
            }

            return cmdLnArgs;
        }

        private static Hashtable GetCommandLinePairsHelper(string[] args) {
            // This method returns the value of the key/value pairs on the command line

            Hashtable keyValuePairs;

            CommandLineParser cmdLnParser = new CommandLineParser();
            keyValuePairs = cmdLnParser.Parse(args);

            return keyValuePairs;
        }

        private bool StartsWithDelimiter(string input) {
            // This method determines if input starts with a delimiter (valid parameter/switch) 

            foreach (string delimiter in _delimiters) {
                if (input.StartsWith(delimiter))
                    return true;
            }

            return false;
        }
    }
}
