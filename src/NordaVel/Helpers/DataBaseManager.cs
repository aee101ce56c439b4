/*
 * Stores chat messages in an XML file under Application.persistentDataPath, with message ids taken
 * from a PlayerPrefs counter. The constructor creates the file with an empty Chat root when it is
 * missing. Every other method loads the whole file and walks its item elements; the mark-as-read
 * methods and AddChatItem then save it back. Items from AddChatItem carry id, receiver and sender
 * attributes plus a status_read child placed first, which is the child the read-status code
 * reaches through FirstChild.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using NordaVel.Game;
using System.IO;


namespace NordaVel.Helpers
{
	public class DataBaseManager
	{
		/// <summary>
		/// PlayerPrefs key holding the last message id handed out.
		/// </summary>
		private static readonly String AUTO_INCREMENT_ID = "AUTO_INCREMENT_ID";

		public static readonly String ATTR_ID = "id";
		public static readonly String ATTR_RECEIVER_ID = "rec_jid";
		public static readonly String ATTR_SENDER_ID = "sender_jid";
		public static readonly String COLUMN_FRIEND_NAME = "friend_name";
		public static readonly String COLUMN_MESSAGE_TYPE = "message_type";
		public static readonly String COLUMN_MESSAGE = "message";
		public static readonly String COLUMN_ITEM = "item";
		public static readonly String COLOUMN_STATUS_READ = "status_read";

		/// <summary>
		/// Field initializers run before the constructor body, so the path is set before
		/// LoadChatDataBase uses it.
		/// </summary>
		string chatDBFile = Application.persistentDataPath + "/ChatDB.xml";
		

		public DataBaseManager ()
		{
			LoadChatDataBase ();
		}

		protected virtual void LoadChatDataBase ()
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument ();
			if (!File.Exists (chatDBFile)) 
			{
				System.Xml.XmlDeclaration docDec = doc.CreateXmlDeclaration("1.0", null, null);
				doc.AppendChild(docDec);
				System.Xml.XmlElement parent = doc.CreateElement("Chat");
				doc.AppendChild(parent);
				doc.Save(chatDBFile);
				// The id counter is reset only when the file is newly created, so ids restart at 1
				// for a fresh file.
				PlayerPrefs.SetInt (AUTO_INCREMENT_ID, 0);
			} 
		}

		public string getAutoIncreamentedId()
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so the first id is "1". A stored 4
			// yields and stores 5.
			int id= PlayerPrefs.GetInt (AUTO_INCREMENT_ID) + 1;
			PlayerPrefs.SetInt (AUTO_INCREMENT_ID,id);
			return id+"";
		}

		public void markAllMessagesAsRead(string account)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument ();
			// A null XmlResolver keeps Load from fetching external resources such as DTDs.
			doc.XmlResolver = null;
			doc.Load (chatDBFile);
			System.Xml.XmlNodeList nodeList = doc.GetElementsByTagName (COLUMN_ITEM);
			foreach (System.Xml.XmlNode childNode in nodeList)
			{

				// Assumes every item has a rec_jid attribute; a missing one makes the indexer
				// return null and this line throws.
				if(! childNode.Attributes[ATTR_RECEIVER_ID].Value.Equals(account)){
					continue;
				}
				// FirstChild is the status_read element because AddChatItem appends it before the
				// other children.
				childNode.FirstChild.InnerText="True"; 
			}
			doc.Save(chatDBFile);
		}

		public void markMessagesIdAsRead(string account,string id){
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument ();
			doc.XmlResolver = null;
			doc.Load (chatDBFile);
			System.Xml.XmlNodeList nodeList = doc.GetElementsByTagName (COLUMN_ITEM);

			foreach (System.Xml.XmlNode childNode in nodeList)
			{
				if(! childNode.Attributes[ATTR_RECEIVER_ID].Value.Equals(account)){
					continue;
				}
				if(childNode.Attributes[ATTR_ID].Value.Equals(id)){
					childNode.FirstChild.InnerText="True";
					// Stops at the first item with this id for this receiver.
					break;
				}

			}
			doc.Save(chatDBFile);
		}


		public void markMessagesAsRead(string account,string senderJid)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument ();
			doc.XmlResolver = null;
			doc.Load (chatDBFile);
			System.Xml.XmlNodeList nodeList = doc.GetElementsByTagName (COLUMN_ITEM);
			foreach (System.Xml.XmlNode childNode in nodeList)
			{

				if(! childNode.Attributes[ATTR_RECEIVER_ID].Value.Equals(account)){
					continue;
				}
				// Only items whose status reads exactly "False" are changed; other status text is
				// left as it is.
				if(childNode.Attributes[ATTR_SENDER_ID].Value.Equals(senderJid) &&  childNode.FirstChild.InnerText.Equals("False")){
				childNode.FirstChild.InnerText="True"; 
				}
			}
			doc.Save(chatDBFile);
		}

		public List<GameMessageStruct> getUnreadMessage(string account)
		{
			List<GameMessageStruct> messageList = new List<GameMessageStruct> ();

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument ();
			doc.XmlResolver = null;

			doc.Load (chatDBFile);

			System.Xml.XmlNodeList nodeList = doc.GetElementsByTagName (COLUMN_ITEM);

			foreach (System.Xml.XmlNode childNode in nodeList)
			{
				if(! childNode.Attributes[ATTR_RECEIVER_ID].Value.Equals(account)){
					continue;
				}
				
				System.Xml.XmlNodeList childNodes = childNode.ChildNodes;
				// Any status text other than "True" counts as unread.
				if(childNode.FirstChild.InnerText.Equals("True"))
				{
					continue;
				}

				GameMessageStruct msg = new GameMessageStruct();

				msg.m_sender =childNode.Attributes[ATTR_SENDER_ID].Value;
				msg.m_receiver = childNode.Attributes[ATTR_RECEIVER_ID].Value;
				msg.m_key = childNode.Attributes[ATTR_ID].Value;

				foreach (System.Xml.XmlNode node in childNodes)
				{
					if(node.Name.Equals(COLUMN_MESSAGE))
					{
						msg.m_message = node.InnerText;
					}
					else if(node.Name.Equals(COLUMN_MESSAGE_TYPE))
					{
						// Type text that matches none of the three names leaves m_type at its
						// default value.
						if(node.InnerText == "SENT_MSG")
						{
							msg.m_type =  GameMessageType.SENT_MSG;

						}
						else if(node.InnerText == "RECEIVED_MSG")
						{
							msg.m_type =  GameMessageType.RECEIVED_MSG;

						}
						else if(node.InnerText == "TABLE_INFO_MSG")
						{
							msg.m_type =  GameMessageType.TABLE_INFO_MSG;

						}
					}
					else if(node.Name.Equals(COLUMN_FRIEND_NAME))
					{
						msg.m_playerName = node.InnerText;
					}

				}

				messageList.Add(msg);

			}
			return messageList;
		}
                      

		public List<GameMessageStruct> GetMessages (string account, string jid="")
		{

			List<GameMessageStruct> messageList = new List<GameMessageStruct> ();

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument ();
			doc.XmlResolver = null;

			doc.Load (chatDBFile);

			System.Xml.XmlNodeList nodeList = doc.GetElementsByTagName (COLUMN_ITEM);

			foreach (System.Xml.XmlNode childNode in nodeList)
			{
				// Matches both directions of the conversation between account and jid. With the
				// default empty jid, only items whose other-party attribute is empty match.
				if((childNode.Attributes[ATTR_RECEIVER_ID].Value.Equals(account)
				   && childNode.Attributes[ATTR_SENDER_ID].Value.Equals(jid))||
				   (childNode.Attributes[ATTR_RECEIVER_ID].Value.Equals(jid) 
				   && childNode.Attributes[ATTR_SENDER_ID].Value.Equals(account)))
				{

					System.Xml.XmlNodeList childNodes = childNode.ChildNodes;

					GameMessageStruct msg = new GameMessageStruct();
					msg.m_receiver = childNode.Attributes[ATTR_RECEIVER_ID].Value;
					msg.m_sender = childNode.Attributes[ATTR_SENDER_ID].Value;
					msg.m_key = childNode.Attributes[ATTR_ID].Value;
					foreach (System.Xml.XmlNode node in childNodes)
					{
						if (node.Name.Equals (COLUMN_MESSAGE))
						{
							msg.m_message = node.InnerText;
						}
						else if (node.Name.Equals (COLUMN_MESSAGE_TYPE))
						{
							if (node.InnerText == "SENT_MSG")
							{
								msg.m_type = GameMessageType.SENT_MSG;
							}
							else if (node.InnerText == "RECEIVED_MSG")
							{
								msg.m_type = GameMessageType.RECEIVED_MSG;
							}
							else if (node.InnerText == "TABLE_INFO_MSG")
							{
								msg.m_type = GameMessageType.TABLE_INFO_MSG;
							}
						}
						else if (node.Name.Equals (COLUMN_FRIEND_NAME))
						{
							msg.m_playerName = node.InnerText;
						}
					}
					messageList.Add (msg);
				}
                          
			}
			return messageList;
		}

		public string AddChatItem(GameMessageStruct item)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument ();
			doc.XmlResolver = null;
			doc.Load (chatDBFile);

			System.Xml.XmlElement node = doc.CreateElement (COLUMN_ITEM);
			System.Xml.XmlAttribute idAttribute = doc.CreateAttribute (ATTR_ID);
			// Taking the id advances the PlayerPrefs counter before the file is saved.
			idAttribute.Value = getAutoIncreamentedId();
			node.Attributes.Append (idAttribute);

			System.Xml.XmlAttribute attribute = doc.CreateAttribute (ATTR_RECEIVER_ID);
			attribute.Value = item.m_receiver ;
			node.Attributes.Append (attribute);

			attribute = doc.CreateAttribute (ATTR_SENDER_ID);
			attribute.Value = item.Sender;
			node.Attributes.Append (attribute);

			// The item is attached to the root before its children are added. Children go in the
			// order status_read, friend_name, message, message_type.
			doc.DocumentElement.AppendChild (node);
		
			System.Xml.XmlElement statusReadChild = doc.CreateElement (COLOUMN_STATUS_READ);
			// Concatenating with "" writes the value's ToString text, which the read-status code
			// later compares against "True" and "False".
			statusReadChild.InnerText =item.m_read+"";
			node.AppendChild(statusReadChild);
			System.Xml.XmlElement friendNameChild = doc.CreateElement (COLUMN_FRIEND_NAME);
			friendNameChild.InnerText =item.m_playerName;
			node.AppendChild(friendNameChild);
			System.Xml.XmlElement msgChild = doc.CreateElement (COLUMN_MESSAGE);
			msgChild.InnerText =item.m_message;
			node.AppendChild(msgChild);
			System.Xml.XmlElement msgTypeChild = doc.CreateElement (COLUMN_MESSAGE_TYPE);
			// The enum name written here is matched back by name in getUnreadMessage and
			// GetMessages.
			msgTypeChild.InnerText =item.m_type+"";
			node.AppendChild(msgTypeChild);
			doc.Save (chatDBFile);
			return idAttribute.Value;

		}

	}
}
