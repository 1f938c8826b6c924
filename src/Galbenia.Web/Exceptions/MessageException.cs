/*
 * Defines exceptions whose text is passed through ToLang before it reaches the base exception: a
 * message exception, optionally with a code, and an abort exception.
 */
using Galbenia.Exceptions;
using Galbenia.Web.Localization;

namespace Galbenia.Web.Exceptions;

public class MessageException : GalbeniaException
{
	public MessageException( string message ) : base( message.ToLang() ) { }

	public MessageException( string code, string message ) : base( code, message.ToLang() ) { }
}

public class AbortException : Script.ScriptException
{
	public AbortException() : base( "终止调用堆栈".ToLang() ) { }
}
