namespace NordaVel.Structs
{
    //--------------------------------------------------------------
    // Using declarations
    //--------------------------------------------------------------

    using System;

	/// <summary>
	/// Melvizo Button Order for Validation to map Buttons infromation 
	/// </summary>
	public class NordaVelButtonsOrderStruct
	{
		/// <summary>
		/// The type of the button, be it either SPECIAL_TOURNY, GIFTS, WINNER, TOURNY, PUBLIC, PRIVATE, VARIATION, PROMOTION, PROMOTION_1, NONE.
		/// </summary>
		public ButtonType buttonType;

		/// <summary>
		/// The index of the button .
		/// </summary>
		public int buttonIndex;

		/// <summary>
		/// The claim URL of the button.
		/// </summary>
		public string claimUrl;

		/// <summary>
		/// The image URL of the button.
		/// </summary>
		public string imgUrl;

		/// <summary>
		/// The image hash of the button.
		/// </summary>
		public string imgHash;

		/// <summary>
		/// The name of the zip of the button .
		/// </summary>
		public string zipName;

		/// <summary>
		/// The name of the promotion of the button.
		/// </summary>
		public string promotionName;

		/// <summary>
		/// The sub name of the promotion of the button .
		/// </summary>
		public string promotionSubName;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.NordaVelButtonsOrderStruct"/> class.
		/// </summary>
		public NordaVelButtonsOrderStruct()
		{
		}

		/// <summary>
		/// Enum representing different types of buttons.
		/// </summary>
		public enum ButtonType
		{
			/// <summary>
			/// Button type: Special Tourny
			/// </summary>
			SPECIAL_TOURNY,

			/// <summary>
			/// Button type: Gifts
			/// </summary>
			GIFTS,

			/// <summary>
			/// Button type: Winner
			/// </summary>
			WINNER,

			/// <summary>
			/// Button type: Tourny
			/// </summary>
			TOURNY,

			/// <summary>
			/// Button type: Public
			/// </summary>
			PUBLIC,

			/// <summary>
			/// Button type: Private
			/// </summary>
			PRIVATE,

			/// <summary>
			/// Button type: Variation
			/// </summary>
			VARIATION,

			/// <summary>
			/// Button type: Promotion
			/// </summary>
			PROMOTION,

			/// <summary>
			/// Button Type: Promotion_1
			/// </summary>
			PROMOTION_1,

			/// <summary>
			/// Button type: None
			/// </summary>
			NONE
		}
		
		/// <summary>
		/// Maps a server button type string, ignoring case, to ButtonType. type must not be null,
		/// because ToLower is called on it.
		/// </summary>
		public ButtonType getButtonType(string type)
		{
			if (type.ToLower().Equals("special"))
			{
				return ButtonType.SPECIAL_TOURNY;
			}
			else if(type.ToLower().Equals("gifts"))
			{
				return ButtonType.GIFTS;
			}
			else if (type.ToLower().Equals("winner"))
			{
				return ButtonType.WINNER;
			}
			else if (type.ToLower().Equals("tournament"))
			{
				return ButtonType.TOURNY;
			}
			else if (type.ToLower().Equals("public"))
			{
				return ButtonType.PUBLIC;
			}
			else if (type.ToLower().Equals("private"))
			{
				return ButtonType.PRIVATE;
			}
			else if (type.ToLower().Equals("variety"))
			{
				return ButtonType.VARIATION;
			}
			else if (type.ToLower().Equals("promotion"))
			{
				return ButtonType.PROMOTION;
			}
			else if (type.ToLower().Equals("promotion1"))
			{
				// "promotion1" also returns PROMOTION, not PROMOTION_1.
				return ButtonType.PROMOTION;
			}
			else
			{
				// Any unrecognised string, including an empty one, falls back to NONE.
				return ButtonType.NONE;
			}
		}
	}
}
