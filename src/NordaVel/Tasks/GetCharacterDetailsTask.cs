/*
 * Requests character details from a server over XMPP and reports the parsed reply to subscribers
 * through two events. A caller builds the IQ with GetNordaVelCharacterDetails while the task is
 * still in STATE_INIT. ProcessStart then sends it, and the task waits in ProcessResponse. When a
 * matching IQ arrives, HandleStanza queues it for the state machine and parses it at once, so the
 * success or error event fires during stanza handling, before ProcessResponse moves the task to
 * STATE_DONE. A result stanza becomes one NordaVelCharacterDetailsStruct per character element
 * plus a bundle URL; a non-result stanza or a timeout raises the error event instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Helpers;
using NordaVel.Structs;
using UnityEngine;

namespace NordaVel.Tasks
{
    /// <summary>
    /// This XMPP task sends one IQ get in the characterDetails namespace and turns the reply into a
    /// list of NordaVelCharacterDetailsStruct plus a bundle URL, or an error string.
    /// </summary>
    public class GetCharacterDetailsTask : XmppTask
    {
        /// <summary>
        /// Builds the qualified names used to write the query and read the reply, once per type.
        /// Every element name is in the characterDetails namespace. Only inc and comb get an empty
        /// namespace, because they are read as attributes with Attr, and unprefixed XML attributes
        /// belong to no namespace. next_id starts at 0, so the first request id is
        /// GetCharacterDetailsTask0.
        /// </summary>
        static GetCharacterDetailsTask()
        {
            GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX = "cryl:iq:characterDetails";
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_QUERY = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "query");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_CHARACTER = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "character");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_ID = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "id");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_DEFAULT = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "default_ele");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_AMRIT = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "amrit");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_NAME = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "name");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_IMAGE_ID = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "imgid");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_LEVEL = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "level");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_TYPE = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "type");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_CURRENTXP = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "currentxp");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_TARGETXP = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "targetxp");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_HEALTH = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "health");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_ATTACK = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "attack");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_SPEED = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "speed");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_INC = new QName(true, string.Empty, "inc");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_INFOTEXT = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "infotext");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_LOCKSTATE = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "lockstate");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_UNLOCK_ARENA = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "unlockarena");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_UPGRADEVALUE = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "upgradevalue");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_COMBINATION = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "combination");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_COMBINATION_TYPE = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "combtype");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_ELEMENT_TYPE = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "element_type");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_SPELL_FACTOR = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "factor");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_SPELL_FACTOR_NAME = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "factorname");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_SPELL_DURATION = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "duration");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_SPELL_RANGE = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "range");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_PREFAB_ASSET_BUNDLE = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "bundle_name");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_PREFAB_ASSET_NAME = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "asset_name");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_FACE_ASSET_BUNDLE = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "face_bundle");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_FACE_ASSET_NAME = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "face_asset");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_BUNDLE_URL = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "bundleurl");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_COMB = new QName(true, string.Empty, "comb");
            GetCharacterDetailsTask.QN_MELVIZO_CHARACTERDETAIL_ERROR = new QName(true, GetCharacterDetailsTask.NS_MELVIZO_CHARACTERDETAIL_INDEX, "error");
            GetCharacterDetailsTask.next_id = 0;

        }

        /// <summary>
        /// Registers with the parent task at HL_SINGLE and sets a 30-second timeout. If no matching
        /// reply arrives in that time, OnTimeout reports an error with an empty message.
        /// </summary>
        public GetCharacterDetailsTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }

        /// <summary>
        /// Raised with the parsed characters in document order and the bundleurl body text. A
        /// result with a query but no character elements still raises it, with an empty list.
        /// </summary>
        public event EventHandler<GenericEventArgs2<List<NordaVelCharacterDetailsStruct>, string>> OnGetCharacterSuccess;

        /// <summary>
        /// Raised with the server's error text, a fixed fallback message, or an empty string on
        /// timeout. Neither event is raised when parsing throws or when a result lacks the query
        /// element.
        /// </summary>
        public event EventHandler<GenericEventArgs1<string>> OnGetCharacterError;

        /// <summary>
        /// Clears both events after base teardown, so later Fire calls find no subscribers and the
        /// task holds no references to handler objects.
        /// </summary>
        public override void Destructor()
        {
            base.Destructor();
            OnGetCharacterSuccess = null;
            OnGetCharacterError = null;
        }

        /// <summary>
        /// This only builds and stores the IQ "get"; the stanza is sent later in ProcessStart.
        /// Outside STATE_INIT it changes nothing and returns BADSTATE, so each task instance can
        /// issue one request.
        /// </summary>
        public XmppReturnStatus GetNordaVelCharacterDetails(Jid server)
        {
            if (GetState() != Task.TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }
            // The id is kept in id_ because HandleStanza accepts only replies that carry this same
            // id.
            id_ = NextId();
            XmlElement iq = MakeIq("get", server, id_);
            // The query element is left empty, so the request carries nothing beyond its
            // namespace.
            XmlElement query = new XmlElement(QN_MELVIZO_CHARACTERDETAIL_QUERY, true);
            iq.AddElement(query);
            stanza_ = iq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        /// <summary>
        /// Appends the shared static counter to the class name and increments the counter after
        /// reading it. For example, the first request from any instance gets
        /// GetCharacterDetailsTask0 and the next gets GetCharacterDetailsTask1. Because the method
        /// is virtual, a subclass can supply its own ids.
        /// </summary>
        protected virtual string NextId()
        {
            StringBuilder stringBuilder = new StringBuilder("GetCharacterDetailsTask");
            stringBuilder.Append(GetCharacterDetailsTask.next_id++);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reports the error with an empty string before the base class handles the timeout, so
        /// subscribers can tell a timeout from a server error by the empty message.
        /// </summary>
        protected override Task.TaskState OnTimeout()
        {
            FireGetCharacterListError(string.Empty);
            return base.OnTimeout();
        }

        /// <summary>
        /// Sends the stanza stored by GetNordaVelCharacterDetails, so that method must run first. A
        /// failed send ends the task in STATE_ERROR without raising either event.
        /// </summary>
        protected override Task.TaskState ProcessStart()
        {
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return Task.TaskState.STATE_ERROR;
            }
            return Task.TaskState.STATE_RESPONSE;
        }

        /// <summary>
        /// HandleStanza has already parsed and queued the reply, so this only dequeues it. With
        /// nothing queued yet, the task blocks until a stanza is queued, and the next pass returns
        /// STATE_DONE.
        /// </summary>
        protected override Task.TaskState ProcessResponse()
        {
            if (NextStanza() == null)
            {
                return Task.TaskState.STATE_BLOCKED;
            }
            return Task.TaskState.STATE_DONE;
        }

        /// <summary>
        /// Accepts only an IQ response whose id equals id_, passing an empty JID as the expected
        /// sender. Anything else returns false so that other handlers can take it. The stanza is
        /// queued before parsing, so even when ParseResponse swallows an exception the task still
        /// reaches STATE_DONE.
        /// </summary>
        public override bool HandleStanza(XmlElement stanza)
        {
            Jid arbitrary = XmppConstants.JID_EMPTY;
            if (!MatchResponseIqFromArbitrary(stanza, arbitrary, id_))
            {
                return false;
            }
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        /// <summary>
        /// Runs inside HandleStanza, so subscribers are called synchronously during stanza
        /// dispatch. Any exception thrown here, such as int.Parse on non-numeric text or Enum.Parse
        /// on an unknown name, is logged and stops parsing of the whole reply, and no event is
        /// raised for it.
        /// </summary>
        protected void ParseResponse(XmlElement stanza)
        {
            try
            {

                Jid jid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                // Any type other than result, such as error, leads to the error event.
                if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
                {
                    string errorText;
                    // Uses the body of an error element in the characterDetails namespace when one
                    // is present; otherwise the fixed message below is reported.
                    XmlElement errorElement = stanza.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_ERROR);
                    if (errorElement != null)
                    {
                        errorText = errorElement.BodyText();
                    }
                    else
                    {
                        errorText = "Can't retrive game levels from server.";
                    }
                    FireGetCharacterListError(errorText);
                }
                else
                {
                    XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_QUERY);
                    // A result without a query element raises neither event.
                    if (queryElement != null)
                    {
                        List<NordaVelCharacterDetailsStruct> list = new List<NordaVelCharacterDetailsStruct>();
                        // The bundle URL is read once from the query, not per character, and is
                        // passed along with the whole list.
                        string budleDownloadURL = queryElement.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_BUNDLE_URL);
                        XmlElement firstChild = queryElement.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_CHARACTER);
                        // Walks every character sibling in document order, adding exactly one
                        // struct for each. For example, three character elements give a list of
                        // three.
                        while (firstChild != null)
                        {
                            NordaVelCharacterDetailsStruct nordaVelCharacterDetailsStruct = new NordaVelCharacterDetailsStruct();
                            string idText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_ID);
                            // Integer fields guarded this way keep their initial value when the
                            // element is missing or empty. Non-numeric text makes int.Parse throw
                            // and drops the whole reply.
                            if (!string.IsNullOrEmpty(idText))
                            {
                                nordaVelCharacterDetailsStruct.m_charID = int.Parse(idText);
                            }
                            string levelText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_LEVEL);
                            if (!string.IsNullOrEmpty(levelText))
                            {
                                nordaVelCharacterDetailsStruct.m_level = int.Parse(levelText);
                            }
                            nordaVelCharacterDetailsStruct.m_name = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_NAME);
                            string amritText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_AMRIT);
                            if (!string.IsNullOrEmpty(amritText))
                            {
                                // TryParse is used here instead of Parse, so amrit text that is
                                // not a number sets the field to 0 rather than dropping the reply.
                                int.TryParse(amritText, out nordaVelCharacterDetailsStruct.m_amrit);
                            }
                            nordaVelCharacterDetailsStruct.m_type = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_TYPE);

                            // Texture assets...!!!
                            nordaVelCharacterDetailsStruct.faceBudleName = getValueFromPacket(QN_MELVIZO_CHARACTERDETAIL_FACE_ASSET_BUNDLE, firstChild);
                            // Like the face bundle above, this becomes an empty string when its
                            // element is missing.
                            nordaVelCharacterDetailsStruct.faceSpriteName = getValueFromPacket(QN_MELVIZO_CHARACTERDETAIL_FACE_ASSET_NAME, firstChild);

                            // ---------- Prefab names...!!!
                            nordaVelCharacterDetailsStruct.prefabBudleName = getValueFromPacket(QN_MELVIZO_CHARACTERDETAIL_PREFAB_ASSET_BUNDLE, firstChild);
                            nordaVelCharacterDetailsStruct.prefabName = getValueFromPacket(QN_MELVIZO_CHARACTERDETAIL_PREFAB_ASSET_NAME, firstChild);

                            // Set only when imgid exists; otherwise m_ImgId keeps its initial
                            // value.
                            XmlElement imageIdElement = firstChild.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_IMAGE_ID);
                            if (imageIdElement != null)
                            {
                                nordaVelCharacterDetailsStruct.m_ImgId = imageIdElement.BodyText();
                            }
                            // Only the presence of default_ele matters: its content is ignored,
                            // and when it is absent isdefault keeps its initial value.
                            XmlElement defaultElement = firstChild.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_DEFAULT);
                            Debug.Log(" is defalut ele present " + (defaultElement != null));
                            if (defaultElement != null)
                            {
                                nordaVelCharacterDetailsStruct.isdefault = true;
                            }
                            string currentXpText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_CURRENTXP);
                            if (!string.IsNullOrEmpty(currentXpText))
                            {
                                nordaVelCharacterDetailsStruct.m_currentXP = int.Parse(currentXpText);
                            }
                            string targetXpText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_TARGETXP);
                            if (!string.IsNullOrEmpty(targetXpText))
                            {
                                nordaVelCharacterDetailsStruct.m_targetXP = int.Parse(targetXpText);
                            }
                            // m_upgradevalue is stored as text and is not parsed.
                            string upgradeValueText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_UPGRADEVALUE);
                            if (!string.IsNullOrEmpty(upgradeValueText))
                            {
                                nordaVelCharacterDetailsStruct.m_upgradevalue = upgradeValueText;
                            }
                            XmlElement combinationElement = firstChild.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_COMBINATION);
                            if (combinationElement != null)
                            {
                                // The combination body goes to SetCombinationList only when it is
                                // non-empty. The comb attribute on the same element must name a
                                // HandType member; Enum.Parse also accepts that member's numeric
                                // value written as a string.
                                string combinationText = combinationElement.BodyText();
                                if (!string.IsNullOrEmpty(combinationText))
                                {
                                    nordaVelCharacterDetailsStruct.SetCombinationList(combinationText);
                                }
                                string combNameText = combinationElement.Attr(QN_MELVIZO_CHARACTERDETAIL_COMB);
                                if (!string.IsNullOrEmpty(combNameText))
                                {
                                    nordaVelCharacterDetailsStruct.m_combName = (HandType)Enum.Parse(typeof(HandType), combNameText);
                                }
                            }
                            // Unlike the other fields, combtype has no presence check. Every
                            // character element therefore needs a combtype whose text names an
                            // ECombinationType member; otherwise Enum.Parse throws and the whole
                            // reply is dropped.
                            string combTypeText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_COMBINATION_TYPE);
                            nordaVelCharacterDetailsStruct.m_combType = (NordaVelCharacterDetailsStruct.ECombinationType)Enum.Parse(typeof(NordaVelCharacterDetailsStruct.ECombinationType), combTypeText);
                            // Health, attack, speed and factor follow one pattern. Once the
                            // element exists, its body must be an integer, and its optional inc
                            // attribute fills the matching increment field.
                            XmlElement healthElement = firstChild.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_HEALTH);
                            if (healthElement != null)
                            {
                                nordaVelCharacterDetailsStruct.m_health = int.Parse(healthElement.BodyText());
                                string healthIncText = healthElement.Attr(QN_MELVIZO_CHARACTERDETAIL_INC);
                                if (!string.IsNullOrEmpty(healthIncText))
                                {
                                    nordaVelCharacterDetailsStruct.m_incHealth = int.Parse(healthIncText);
                                }
                            }
                            XmlElement attackElement = firstChild.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_ATTACK);
                            if (attackElement != null)
                            {
                                nordaVelCharacterDetailsStruct.m_attack = int.Parse(attackElement.BodyText());
                                string attackIncText = attackElement.Attr(QN_MELVIZO_CHARACTERDETAIL_INC);
                                if (!string.IsNullOrEmpty(attackIncText))
                                {
                                    nordaVelCharacterDetailsStruct.m_incattack = int.Parse(attackIncText);
                                }
                            }
                            XmlElement speedElement = firstChild.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_SPEED);
                            if (speedElement != null)
                            {
                                nordaVelCharacterDetailsStruct.m_speed = int.Parse(speedElement.BodyText());
                                string speedIncText = speedElement.Attr(QN_MELVIZO_CHARACTERDETAIL_INC);
                                if (!string.IsNullOrEmpty(speedIncText))
                                {
                                    nordaVelCharacterDetailsStruct.m_incSpeed = int.Parse(speedIncText);
                                }
                            }
                            XmlElement factorElement = firstChild.FirstNamed(QN_MELVIZO_CHARACTERDETAIL_SPELL_FACTOR);
                            if (factorElement != null)
                            {
                                nordaVelCharacterDetailsStruct.spellFactor = int.Parse(factorElement.BodyText());
                                string factorIncText = factorElement.Attr(QN_MELVIZO_CHARACTERDETAIL_INC);
                                if (!string.IsNullOrEmpty(factorIncText))
                                {
                                    nordaVelCharacterDetailsStruct.spellIncFactor = int.Parse(factorIncText);
                                }
                            }
                            nordaVelCharacterDetailsStruct.m_infoText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_INFOTEXT);
                            string lockStateText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_LOCKSTATE);
                            // This has only a null check, so lockstate text must name an
                            // ELockState member; empty text also reaches Enum.Parse, which throws.
                            if (lockStateText != null)
                            {
                                nordaVelCharacterDetailsStruct.m_lockState = (NordaVelCharacterDetailsStruct.ELockState)Enum.Parse(typeof(NordaVelCharacterDetailsStruct.ELockState), lockStateText);
                            }
                            // Only missing or empty unlockarena text takes the fallback below;
                            // non-numeric text still throws.
                            string unlockArenaText = firstChild.FirstNamedBodyText(QN_MELVIZO_CHARACTERDETAIL_UNLOCK_ARENA);
                            if (!string.IsNullOrEmpty(unlockArenaText))
                            {
                                nordaVelCharacterDetailsStruct.unlockArena = int.Parse(unlockArenaText);
                            }
                            else
                            {
                                nordaVelCharacterDetailsStruct.unlockArena = 5;//default Arena...
                            }
                            // These four are read through getValueFromPacket, so a missing element
                            // yields an empty string rather than skipping the field.
                            string elementType = getValueFromPacket(QN_MELVIZO_CHARACTERDETAIL_ELEMENT_TYPE, firstChild);
                            string durationText = getValueFromPacket(QN_MELVIZO_CHARACTERDETAIL_SPELL_DURATION, firstChild);
                            string rangeText = getValueFromPacket(QN_MELVIZO_CHARACTERDETAIL_SPELL_RANGE, firstChild);
                            string factorNameText = getValueFromPacket(QN_MELVIZO_CHARACTERDETAIL_SPELL_FACTOR_NAME, firstChild);

                            // A missing or empty factorname is replaced by the literal
                            // placeholder, so factorName is never left empty.
                            if (!string.IsNullOrEmpty(factorNameText))
                            {
                                nordaVelCharacterDetailsStruct.factorName = factorNameText;
                            }
                            else {
                                nordaVelCharacterDetailsStruct.factorName = "Factor Name";
                            }
                            // Duration or range text that is not a number becomes 0 through
                            // TryParse.
                            if (!string.IsNullOrEmpty(durationText))
                            {
                                int.TryParse(durationText, out nordaVelCharacterDetailsStruct.spellDuration);
                            }
                            if (!string.IsNullOrEmpty(rangeText))
                            {
                                int.TryParse(rangeText, out nordaVelCharacterDetailsStruct.spellRange);
                            }
                            // setElementType runs for every character and receives an empty string
                            // when element_type is absent.
                            nordaVelCharacterDetailsStruct.setElementType(elementType);
                            list.Add(nordaVelCharacterDetailsStruct);
                            // Moves to the next sibling with the same qualified name; null ends
                            // the loop.
                            firstChild = firstChild.NextNamed(QN_MELVIZO_CHARACTERDETAIL_CHARACTER);
                        }
                        // Fired once, only after every character has parsed without an exception.
                        FireGetCharacterListSuccess(list, budleDownloadURL);
                    }
                }
            }
            catch (Exception e)
            {
                // Logged through Unity; subscribers are not notified, and the task still finishes
                // because the stanza was already queued.
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// Returns the body text of the first child with this name, or an empty string when no such
        /// child exists, so callers can store the result directly.
        /// </summary>
        private string getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement xmlElement = parent.FirstNamed(tagName);
            if (xmlElement != null)
            {
                return xmlElement.BodyText();
            }
            return string.Empty;
        }

        /// <summary>
        /// Copies the event to a local first, so a handler removed between the null check and the
        /// call cannot cause a null invocation. With no subscribers, the list is discarded. The
        /// method is virtual so subclasses can change delivery.
        /// </summary>
        protected virtual void FireGetCharacterListSuccess(List<NordaVelCharacterDetailsStruct> levelsList, string bundleUrl)
        {
            EventHandler<GenericEventArgs2<List<NordaVelCharacterDetailsStruct>, string>> onGetCharacterSuccess = OnGetCharacterSuccess;
            if (onGetCharacterSuccess != null)
            {
                onGetCharacterSuccess(this, new GenericEventArgs2<List<NordaVelCharacterDetailsStruct>, string>(levelsList, bundleUrl));
            }
        }

        /// <summary>
        /// Uses the same snapshot pattern as the success path; str is empty on timeout.
        /// </summary>
        protected virtual void FireGetCharacterListError(string str)
        {
            EventHandler<GenericEventArgs1<string>> onGetCharacterError = OnGetCharacterError;
            if (onGetCharacterError != null)
            {
                onGetCharacterError(this, new GenericEventArgs1<string>(str));
            }
        }

        /// <summary>
        /// The namespace shared by every QName below except the two attribute names, inc and comb.
        /// </summary>
        protected static readonly string NS_MELVIZO_CHARACTERDETAIL_INDEX;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_QUERY;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_CHARACTER;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_ID;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_DEFAULT;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_AMRIT;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_NAME;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_IMAGE_ID;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_LEVEL;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_TYPE;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_CURRENTXP;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_TARGETXP;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_HEALTH;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_ATTACK;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_SPEED;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_INC;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_INFOTEXT;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_LOCKSTATE;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_UNLOCK_ARENA;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_UPGRADEVALUE;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_COMBINATION;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_COMBINATION_TYPE;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_ELEMENT_TYPE;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_SPELL_FACTOR;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_SPELL_FACTOR_NAME;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_SPELL_DURATION;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_SPELL_RANGE;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_PREFAB_ASSET_BUNDLE;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_PREFAB_ASSET_NAME;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_FACE_ASSET_BUNDLE;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_FACE_ASSET_NAME;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_BUNDLE_URL;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_COMB;

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_ERROR;

        /// <summary>
        /// Shared across all instances; NextId reads it and then increments it.
        /// </summary>
        protected static int next_id;

        /// <summary>
        /// Id of the sent request, which HandleStanza matches replies against. It stays null until
        /// GetNordaVelCharacterDetails runs.
        /// </summary>
        private string id_;

        /// <summary>
        /// The IQ built by GetNordaVelCharacterDetails and sent by ProcessStart.
        /// </summary>
        private XmlElement stanza_;
    }
}
