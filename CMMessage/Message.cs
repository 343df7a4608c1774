/*
 * Holds string constants for the program's name, title, About box text and registry key names; C#
 * inlines const values into callers, so changing one requires recompiling every assembly that uses
 * it.
 */
using System;

namespace CMMessage
{
    public class Message
    {
        public const string PROGRAM_NAME       = "VTS Manager";
        public const string COMPANY_NAME       = "Selnonor Technologies, Inc.";
        public const string ABOUT_PROGRAM_INFO = "VTS Manager Version 2.0.3";
        public const string ABOUT_PROGRAM_COPY = "Copyright © 2007 Selnonor Technologies, Inc.";
        public const string ABOUT_CONNECT_ADDR = "http://www.selnonor.com";
        public const string ABOUT_TITLE        = "About VTS Manager";
        public const string ABOUT_LINK_TITLE   = "Selnonor Technologies, Inc.";
        /// <summary>
        /// Built at compile time from the name and company constants, so editing either one also
        /// changes this title.
        /// </summary>
        public const string PROGRAM_TITLE      = "SELNONOR " + PROGRAM_NAME + " - "+COMPANY_NAME;
        public const string REGISTRY_SUB_KEY   = "VTSManager";
        public const string REGISTRY_KEY       = "SELNONOR";
    }
}
