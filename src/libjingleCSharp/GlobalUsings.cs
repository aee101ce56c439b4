// Project-wide aliases the callers write without importing them (xmpp.md §1.8).
global using TalkEventArgs = libjingleCSharp.Source.talk_base.TalkEventArgs;
global using XMLLite = libjingleCSharp.Source.XMLLite;
global using Task = libjingleCSharp.Source.talk_base.Task;
