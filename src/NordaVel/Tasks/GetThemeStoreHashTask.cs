using System;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
	/// <summary>
	/// Fetches the theme store's hash string with one iq "get"; the caller can pass the hash on to
	/// GetThemeStoreItemsTask. getThemeStoreHash must run before the task starts.
	/// </summary>
	public class GetThemeStoreHashTask : XmppTask
	{
		// XMPP Namespaces
		protected static readonly string 				NS_THEME_STORE_HASH						= "game:iq:themehash";

		protected static readonly QName 				NS_THEME_STORE_HASH_QUERY						= new QName(true, NS_THEME_STORE_HASH, "query");
		protected static readonly QName 				NS_THEME_STORE_HASH_THEMEHASH						= new QName(true, NS_THEME_STORE_HASH, "themehash");

		/// <summary>
		/// Static counter shared by all instances; ids look like GetThemeStoreHashTask0.
		/// </summary>
		protected static int								next_id										= 0;

		private string										id_;
		private XmlElement 									stanza_;

		/// <summary>
		/// Event handler for task success/failure notification.
		/// </summary>
		public event EventHandler<GenericEventArgs<string>>	OnThemeStoreHashSuccess;
		public event EventHandler<GenericEventArgs<string>>	OnThemeStoreHashError;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name='parent'>
		/// Parent Task Object.
		/// </param>
		public GetThemeStoreHashTask( Task parent ) : base(parent, HandlerLevel.HL_SINGLE )
		{
			set_timeout_seconds(30);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		public override void Destructor()
		{
			base.Destructor();

			// Clearing the handlers after base teardown stops any later event from reaching old
			// subscribers.
			this.OnThemeStoreHashSuccess = null;
			this.OnThemeStoreHashError = null;
		}
		
		/// <summary>
		/// Public function to initiate the theme store hash iq request.
		/// </summary>
		public XmppReturnStatus							getThemeStoreHash( Jid server )
		{
			// A repeat call after start returns BADSTATE and leaves the id and stanza unchanged.
			if( (TaskState.STATE_INIT != GetState()) ) {
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			id_ = NextId();

			// construct the theme store hash stanza
			XmlElement stanza_ = MakeIq( "get", server, id_ );
			XmlElement xmlQuery = new XmlElement(NS_THEME_STORE_HASH_QUERY, true);
			stanza_.AddElement(xmlQuery);

			this.stanza_ = stanza_;

			return XmppReturnStatus.XMPP_RETURN_OK;
		}
		
		/// <summary>
		/// Returns next available task id.
		/// </summary>
		/// <returns>
		/// Next available task id -- eg. GetThemeStoreHashTask123
		/// </returns>
		private string NextId()
		{
			return "GetThemeStoreHashTask" + next_id++;
		}

		protected override TaskState OnTimeout()
		{
			// Unlike the other tasks, this one returns DONE directly instead of deferring to the
			// base timeout handling.
			FireGetThemeStoreHashError ("Task timeout! Try again later.");
			
			return TaskState.STATE_DONE;
		}

		/// <summary>
		/// Entry point for starting the task.
		/// </summary>
		protected override TaskState ProcessStart()
		{
			if( XmppReturnStatus.XMPP_RETURN_OK != SendStanza(this.stanza_) ) {
				return TaskState.STATE_ERROR;
			}
			return TaskState.STATE_RESPONSE;
		}

		/// <summary>
		/// Loop through all the queued up response stanza.
		/// For Entire life time of this task handle only one response stanza.
		/// </summary>
		/// <returns>
		/// Task State after processing.
		/// </returns>
		protected override TaskState ProcessResponse()
		{
			XmlElement stanza = NextStanza();

			// We haven't received any iq response.  We may not ever receive
			// one if this happens, so gracefully fail if necessary.
			if( null == stanza ) {
				// Waits for HandleStanza to queue the response; the 30-second timeout bounds the
				// wait.
				return TaskState.STATE_BLOCKED;
			}

			return TaskState.STATE_DONE;
		}

		/// <summary>
		/// Handle stanza from connection which matches respective task object.
		/// </summary>
		/// <param name='stanza'>
		/// Stanza.
		/// </param>
		public override bool						HandleStanza(XmlElement stanza)
		{
			Jid empty = XmppConstants.JID_EMPTY;
			// Only a response carrying this task's id is consumed; any other stanza returns false
			// and passes on.
			if( !MatchResponseIqFromArbitrary(stanza, empty, this.id_) ) {
				return false;
			}

			QueueStanza(stanza);
			ParseResponse(stanza);

			return true;
		
		}

		protected void ParseResponse(XmlElement stanza)
		{
			// Any type other than "result" gives one fixed error text; the server's error content
			// is not read.
			if( !stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT) ) {
				
				FireGetThemeStoreHashError ("Theme store hash error.");
				
			} else {

				// A missing themehash element still raises success, carrying an empty string.
				string themeHash = string.Empty;

				XmlElement xmlQuery = stanza.FirstNamed(NS_THEME_STORE_HASH_QUERY);

				// Throws if the result has no query child, because xmlQuery is then null.
				XmlElement xmlThemeHash = xmlQuery.FirstNamed(NS_THEME_STORE_HASH_THEMEHASH);
				if (null != xmlThemeHash)
				{
					themeHash = xmlThemeHash.BodyText();
				}

				FireGetThemeStoreHashSuccess(themeHash);
			}
		}
		
		protected virtual void FireGetThemeStoreHashError( string error )
		{
			EventHandler<GenericEventArgs<string>> ev = OnThemeStoreHashError;
			if( null != ev ) {
				ev( this, new GenericEventArgs<string>(error) );
			}
		}

		protected virtual void FireGetThemeStoreHashSuccess( string themeHash )
		{
			EventHandler<GenericEventArgs<string>> ev = OnThemeStoreHashSuccess;
			if( null != ev ) {
				ev( this, new GenericEventArgs<string>(themeHash) );
			}
		}
	}
}
