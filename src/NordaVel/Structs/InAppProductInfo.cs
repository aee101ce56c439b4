/*
 * Base record for a purchasable item, extended by the chest, character and promo product classes.
 * It holds id, name, image URL, value, cost and group as strings, along with best-value and
 * popular flags. Values are stored as given, and the long accessors parse cost and value on each
 * call, falling back to zero.
 */
namespace NordaVel.Structs
{
	using System;
	using NordaVel;

	/// <summary>
	/// product(coins,gems,card, chests) information .
	/// </summary>
	public class InAppProductInfo
	{
		/// <summary>
		/// The identifier of the product.
		/// </summary>
		private string productId_;

		/// <summary>
		/// The name of the product.
		/// </summary>
		private string productName_;

		/// <summary>
		/// The product image URL.
		/// </summary>
		private string productImgUrl_;

		/// <summary>
		/// The chips value.
		/// </summary>
		private string chipsValue_;

		/// <summary>
		/// Both flags start false in the constructor and are read and written only through
		/// IsBestValue and IsPopular.
		/// </summary>
		private Boolean isBestValue;
		private Boolean isPopular;
        private string ProductGroup;
        private string cost;
		public InAppProductInfo()
		{
			isBestValue = false;
			isPopular = false;
		}

		public Boolean IsBestValue
		{
			get
			{
				return isBestValue;
			}

			set
			{
				isBestValue = value;
			}
		}

		public Boolean IsPopular
		{
			get
			{
				return isPopular;
			}

			set
			{
				isPopular = value;
			}
		}

        public void setProductGroup(string productGroup_)
        {
            this.ProductGroup = productGroup_;
        }
        public string getProductGroup()
        {
            return this.ProductGroup;
        }

        public void setProductId(string productId)
        {
            this.productId_ = productId;
        }

        public string getProductId()
        {
            return this.productId_;
        }

        public void setProductName(string productName)
        {
            this.productName_ = productName;
        }

        public void setProductValue(string value)
        {
            this.chipsValue_ = value;
        }

        /// <summary>
        /// Returns the same field as getProductValue; setProductValue is the only setter for it.
        /// </summary>
        public string getChipValue()
        {
            return this.chipsValue_;
        }

        public void setProductCost(string quantityStr)
        {
            this.cost = quantityStr;
        }

        public string getProductCost()
        {
            return cost;
        }

        /// <summary>
        /// Parses the cost text with long.TryParse: "1200" gives 1200. Null, "12.5" or text beyond
        /// the long range gives 0, because TryParse sets its output to zero on failure.
        /// </summary>
        public long getProductCostLong()
        {
            long num = 0;
            long.TryParse(this.getProductCost(), out num);
            return num;
        }

        public string getProductValue()
        {
            return chipsValue_;
        }
		/// <summary>
		/// Same parsing rule for the value text: "500" gives 500, and anything unparseable gives 0.
		/// </summary>
		public long getProductValueLong()
		{
			long num = 0;
            long.TryParse(this.getProductValue(), out num);
			return num;
		}

		public string getProductName()
		{
			return productName_;
		}

		public void setProductImgUrl(string url)
		{
			productImgUrl_ = url;
		}
		public string getProductImgUrl()
		{
			return productImgUrl_;
		}
	}
}
