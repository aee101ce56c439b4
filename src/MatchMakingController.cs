/*
 * Switches the match-making area between the tournament panel and the match-making screen.
 * enableMatchMaking uses both references without null checks, so both must be assigned;
 * DeactivatePanel checks each one first.
 */
using UnityEngine;
using NordaVel.Helpers;

public class MatchMakingController : MonoBehaviour {

    public MatchMakingScreen matchMakingScript;
    public TournamentController tournamentScript;
	void Start () {
	
	}
    public void DeactivatePanel()
    {
        if ((this.matchMakingScript != null) && (this.matchMakingScript.gameObject.activeInHierarchy))
        {
            this.matchMakingScript.DeactivatePanel();
        }

        if ((this.tournamentScript != null) && (this.tournamentScript.gameObject.activeInHierarchy))
        {
            this.tournamentScript.DeactivatePanel();
        }

    }
    public void enableMatchMaking(bool isPrivate_)
    {
        this.gameObject.SetActive(true);
        this.tournamentScript.DeactivatePanel();
        this.matchMakingScript.gameObject.SetActive(true);
        if (isPrivate_)
        {
            
            // The private path asks the server to create a table, while the public path only sets
            // the screen's UI state.
            this.matchMakingScript.joinPrivateTable();
        }
        else
        {
           this.matchMakingScript.joinPublicTable();
        }
    }
}
