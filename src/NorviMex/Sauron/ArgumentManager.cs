/*
 * Parses the process command line into plain flags and name=value options, stores them in static
 * collections keyed by enums, and lets callers query them or rebuild an argument string.
 * Initialise must run before queries return anything. It splits each entry at the first '=', sends
 * entries with a non-blank value to the valued matcher and the rest to the flag matcher, and both
 * matchers work by prefix. A language option also sets LanguageManager.CurrentLanguage while it is
 * parsed.
 */
using NorviMex.Sauron.Log;
using NorviMex.Tools.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviMex.Sauron
{
    public static class ArgumentManager
    {
        /// <summary>
        /// Argument without value
        /// </summary>
        public enum Argument
        {
            OFFLINE,
            DATABASE,
            RESET
        }
        /// <summary>
        /// Argument needing a value
        /// </summary>
        public enum ArgumentValued
        {
            TOKEN,
            ROOM,
            SPACE,
            BACKEND,
            PHOTON,
            LANGUAGE,
            HASH,
            IF_LAUNCHER_DIR
        }

        const string ARG_TOKEN = "--token";
        const string ARG_ROOM = "--room";
        const string ARG_SPACE = "--space";
        const string ARG_BACKEND = "--backendweb";
        const string ARG_PHOTON = "--photonappid";

        const string ARG_OFFLINE = "--offline";
        const string ARG_DATABASE = "--database";
        const string ARG_LANGUAGE = "--lang";
        const string ARG_RESET = "--factoryreset";
        const string ARG_HASH = "hash";

        const string ARG_IFLAUNCHER_DIR = "dirname";

        public static bool IsInitialised { get; private set; } = false;

        static List<Argument> arguments;
        static SortedList<ArgumentValued, string> valuedArguments;


        /// <summary>
        /// Each call discards earlier results. Example: "--token=a=b" splits into "--token" and
        /// "a=b" because the split stops at two parts. "--token=" has a blank value, so it falls
        /// through to the flag matcher, matches nothing there and is dropped.
        /// </summary>
        public static void Initialise()
        {
            arguments = new List<Argument>();
            valuedArguments = new SortedList<ArgumentValued, string>();
            string[] args = Environment.GetCommandLineArgs();
            string[] argsSplitted;
            for (int i = 0; i < args.Length; i++)
            {
                argsSplitted = args[i].Split(new[] { '=' }, 2);
                if (argsSplitted.Length > 2)
                {
                    IFLog.Warning = "[ARG] Launch argument formating incorrect:\n" + args[i];
                    continue;
                }
                if (argsSplitted.Length == 0)
                    continue;
                if (string.IsNullOrWhiteSpace(argsSplitted[0]))
                    continue;
                // Only a non-blank value selects the valued path, so "--offline=yes" goes to the
                // valued matcher, matches none of its names and is not recorded as OFFLINE either.
                if (argsSplitted.Length == 2 && (!string.IsNullOrWhiteSpace(argsSplitted[1])))
                {
                    // Valued arguments
                    CheckArgumentsWithValue(argsSplitted[0], argsSplitted[1]);
                    continue;
                }
                CheckArguments(argsSplitted[0]);
            }
            IsInitialised = true;
        }

        /// <summary>
        /// Returns false with value "" before Initialise. After it, a missing key makes TryGetValue
        /// set value to null, so callers should not rely on getting an empty string.
        /// </summary>
        public static bool IsArgumentPresent(ArgumentValued arg, out string value)
        {
            value = "";
            if (valuedArguments == null)
            {
                return false;
            }
            return valuedArguments.TryGetValue(arg, out value);
        }

        /// <summary>
        /// Check if given argument is present among command line arguments
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static bool IsArgumentPresent(Argument arg)
        {
            if (arguments == null)
            {
                return false;
            }
            return arguments.Contains(arg);
        }

        /// <summary>
        /// Emits flags in list order, then valued pairs in enum order, because SortedList keeps its
        /// keys sorted; each item is followed by a space. Example: [OFFLINE] with {ROOM:"r1",
        /// TOKEN:"t"} gives "--offline --token=t --room=r1 ". An empty value is still written as
        /// "name= ", which Initialise would later drop.
        /// </summary>
        public static string CreateArgumentString(List<Argument> args = null, SortedList<ArgumentValued, string> argsValued = null)
        {
            string output = "";
            if (args != null)
                foreach (Argument arg in args)
                {
                    output += ArgumentToString(arg) + " ";
                }
            if (argsValued != null)
                foreach (var pair in argsValued)
                {
                    output += ArgumentValuedToString(pair.Key) + "=" + pair.Value + " ";
                    if (string.IsNullOrWhiteSpace(pair.Value))
                    {
                        IFLog.Warning = "[ARGS] ArgumentValued value is empty: " + pair.Key.ToString();
                    }
                }
            return output;
        }




        /// <summary>
        /// Returns "" for a value outside the enum, and CreateArgumentString still writes that
        /// followed by a space.
        /// </summary>
        private static string ArgumentToString(Argument arg)
        {
            switch (arg)
            {
                case Argument.DATABASE:
                    return ARG_DATABASE;
                case Argument.OFFLINE:
                    return ARG_OFFLINE;
                case Argument.RESET:
                    return ARG_RESET;
            }
            return "";
        }
        private static string ArgumentValuedToString(ArgumentValued arg)
        {
            switch (arg)
            {
                case ArgumentValued.BACKEND:
                    return ARG_BACKEND;
                case ArgumentValued.LANGUAGE:
                    return ARG_LANGUAGE;
                case ArgumentValued.PHOTON:
                    return ARG_PHOTON;
                case ArgumentValued.ROOM:
                    return ARG_ROOM;
                case ArgumentValued.SPACE:
                    return ARG_SPACE;
                case ArgumentValued.TOKEN:
                    return ARG_TOKEN;
                case ArgumentValued.HASH:
                    return ARG_HASH;
                case ArgumentValued.IF_LAUNCHER_DIR:
                    return ARG_IFLAUNCHER_DIR;

            }
            return "";
        }



        /// <summary>
        /// Prefix matching means "--offlinemode" also counts as OFFLINE. The list allows
        /// duplicates, so a repeated flag is added twice, which Contains tolerates.
        /// </summary>
        private static void CheckArguments(string arg)
        {
            if (arg.StartsWith(ARG_OFFLINE))
            {
                arguments.Add(Argument.OFFLINE);
            }
            else if (arg.StartsWith(ARG_DATABASE))
            {
                arguments.Add(Argument.DATABASE);
            }
            else if (arg.StartsWith(ARG_RESET))
            {
                arguments.Add(Argument.RESET);
            }
        }

        /// <summary>
        /// SortedList.Add throws ArgumentException on a repeated name, such as two --token entries.
        /// That stops Initialise before IsInitialised is set and leaves the collections partly
        /// filled. No name here is a prefix of another, so the order of the tests does not change
        /// the outcome.
        /// </summary>
        private static void CheckArgumentsWithValue(string arg, string value)
        {
            if (arg.StartsWith(ARG_TOKEN))
            {
                valuedArguments.Add(ArgumentValued.TOKEN, value);
            }
            else if (arg.StartsWith(ARG_BACKEND))
            {
                valuedArguments.Add(ArgumentValued.BACKEND, value);
            }
            else if (arg.StartsWith(ARG_ROOM))
            {
                valuedArguments.Add(ArgumentValued.ROOM, value);
            }
            else if (arg.StartsWith(ARG_SPACE))
            {
                valuedArguments.Add(ArgumentValued.SPACE, value);
            }
            else if (arg.StartsWith(ARG_PHOTON))
            {
                valuedArguments.Add(ArgumentValued.PHOTON, value);
            }
            else if (arg.StartsWith(ARG_HASH))
            {
                valuedArguments.Add(ArgumentValued.HASH, value);
            }
            else if (arg.StartsWith(ARG_IFLAUNCHER_DIR))
            {
                valuedArguments.Add(ArgumentValued.IF_LAUNCHER_DIR, value);
            }
            else if (arg.StartsWith(ARG_LANGUAGE))
            {
                LanguageManager.CurrentLanguage = value;
                valuedArguments.Add(ArgumentValued.LANGUAGE, value);
            }
        }
    }
}
