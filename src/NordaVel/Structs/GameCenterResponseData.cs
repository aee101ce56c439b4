using System;

namespace NordaVel.Structs
{
    /// <summary>
    /// Result of a Game Center sign-in. An empty userID means the user still has to sign in.
    /// </summary>
    public class GameCenterResponseData
    {
        public string status;      //Auth Success/Failure
        public string userID;      // if blank then sign-in required
        public string errorMsg;    // in case of auth failure
        public string userName;    // Game Center username
        public ServerRequestdata serverReqData; // additional data for HTTP request
        // Create a constructor
        public GameCenterResponseData()
        {
            // The default constructor leaves every field null, so callers must null-check before
            // use.
            this.status = null;
            this.errorMsg = null;
            this.serverReqData = null;
            
            this.userID = null;
            this.userName = null;
        }
        // Create another constructor that takes all fields as arguments
        public GameCenterResponseData(String aStatus, String aErrorMsg, String aUserID, String aUserName, ServerRequestdata aData)
        {
            this.status = aStatus;
            this.errorMsg = aErrorMsg;
            this.userID = aUserID;
            this.userName = aUserName;
            this.serverReqData = aData;
        }
    }
}
