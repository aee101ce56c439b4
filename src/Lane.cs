/*
 * Holds the units and spells of one lane; the spell handlers receive lanes in maps keyed by lane
 * id. ClearData empties both lists but keeps the same list objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lane
{
    public List<RedPlayer> playersList;
    public List<Spell> spellsList;

    public Lane()
    {
        playersList = new List<RedPlayer>();
        spellsList = new List<Spell>();
    }

    public void AddPlayer(RedPlayer player)
    {
        playersList.Add(player);
    }

    public void AddSpells(Spell spell)
    {
        spellsList.Add(spell);
    }

    public void ClearData()
    {
        playersList.Clear();
        spellsList.Clear();
    }
}
