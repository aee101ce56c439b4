/*
 * Plain data holder for a dialog: heading, description, type, link, ids and buttons.
 */
using System.Collections.Generic;

public class DialogInfoStruct
{
    public string heading;
    public string desc;
    public DialogType dialogType_;
    public string URL;
    public string playerId;
    public string inappId;
    public List<DialogButtonType> buttonToAdd;
}
