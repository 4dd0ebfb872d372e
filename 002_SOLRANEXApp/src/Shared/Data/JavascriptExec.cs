/*
 * Event data holding one script string, set once in the constructor and shown by ToString.
 */
using System;

namespace SOLRANEX.App.Shared.Data
{
    public class JavascriptExec : EventArgs
    {
        public JavascriptExec(string script)
        {
            Script = script;
        }

        public string Script
        {
            get;
        }

        public override string ToString()
        {
            return $"[JavascriptExec: Script={Script}]";
        }
    }
}
