/*
 * Holds one seated player's index and data, faces the main camera when enabled, and sets the
 * avatar texture from the player's contact image or a bundled default.
 */
using UnityEngine;
using System;
using NordaVel.Utils;
using NordaVel.Helpers;
using NordaVel.Game;
using UnityEngine.UI;
using NordaVel.Structs;
using NordaVel.NetworkInterface;

namespace NordaVel.UiScripts
{
	public class NordaVel3DPlayer:MonoBehaviour{
		private int index;
		private NordaVelPlayer player;


		public bool isMe {
			get;
			set;
		}

		public SEAT_STATE state {
			get;
			private set;
		}

		public NordaVelPlayer Player{
			get{
				return player;
			}
			set{
				player = value;
			}
		}

		public int Index {
			get {
				return index;
			}
			set {
				index = value;
			}
		}

		void OnEnable(){
			this.transform.rotation=Camera.main.transform.rotation;
		}
		public void Awake(){
			isMe = false;
		}

		private void initPlayer()
		{
			Player.isBlocked = false;
		}


		private Transform getChild( string name )
		{
			return this.gameObject.transform.Find( name  );
		}


        public void setChips(string name)
        {
        }
       
       
		public void clearLastState() {
			setChips(NumberFormatter.FormatNumber(player.getTotalChips()));
		}
        
		/// <summary>
		/// Returns name unchanged when shorter than numOfChar; otherwise keeps the first numOfChar
		/// characters and appends two dots, e.g. ("Alexander", 4) gives "Alex.."; a name exactly
		/// numOfChar long still gets the dots.
		/// </summary>
		public string getFomattedPlayerName(string name, int numOfChar) {
			if (name.Length < numOfChar) {
				return name;
			}

			return name.Substring(0, numOfChar) + "..";

		}


		public virtual void updateMoneyInPlayerSprite(){
            setChips(NumberFormatter.FormatNumber(player.totalChips));
		}
      
        private void LoadUserProfile(){
		}


        public void updateAvtarImage(){
			// This 4x4 texture is only a starting size; LoadImage resizes it to the decoded
			// image's dimensions.
			Texture2D texture = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
			if (player.contact.AvatarImage != null) {
                texture.LoadImage(player.contact.AvatarImage);
			} else
            {
				texture = Resources.Load<Texture2D> ("player_avatar");
			}
			// Applies the texture to the Renderer material of the child found by the
			// Const.GO_PLAYER name.
			getChild( Const.GO_PLAYER ).GetComponent<Renderer> ( ).material.mainTexture = texture;
		}

		public void initSeat(SEAT_STATE state, bool ifRemove)
        {
        }
	
    
         public void stopTurnTimer(){

        }	
	}
}
