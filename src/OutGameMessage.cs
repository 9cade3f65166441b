/*
 * Static helpers that find a UILabel or GameObject by hierarchy path under a panel and set its
 * text or active state, taking the text from MessageManager by id and optionally formatting it.
 */
using UnityEngine;
using brivovio;

public class OutGameMessage
{
	public static void setMsgData( GameObject panel, string hierarchy, int msgId, params object[] messageParams )
	{
		setMsgData( panel, hierarchy, getMsgData( msgId, messageParams ) );
	}
	
	public static void setMsgData( GameObject panel, string hierarchy, int msgId )
	{
		setMsgData( panel, hierarchy, getMsgData( msgId ) );
	}
	
	/// <summary>
	/// Writes msg to the label at hierarchy; a missing label is ignored.
	/// </summary>
	public static void setMsgData( GameObject panel, string hierarchy, string msg ) {

		UILabel label = TBmonoBehaviour.SearchAssignPass<UILabel>( panel.transform, hierarchy );
		
		if ( null != label ) {
			label.text = msg;
		} else {

		}
	}
	
	/// <summary>
	/// msgId is cast to ushort, so only 0 to 65535 map directly; placeholders such as {0} in the
	/// message are filled from messageParams by string.Format.
	/// </summary>
	public static string getMsgData( int msgId, params object[] messageParams )
	{
		string	formatString = TBsingleton<MessageManager>.Instance.GetMessage( (ushort)msgId );
			
		return string.Format(  formatString, messageParams );
	}
	
	public static string getMsgData( int msgId )
	{
		return TBsingleton<MessageManager>.Instance.GetMessage( (ushort)msgId );
	}
	
	public static void setLabelMessage( GameObject panel, string hierarchy, ushort msgId, params object[] messageParams )
	{
		setLabelMessage( panel, hierarchy, getMsgData( msgId, messageParams ) );
	}
	public static void setLabelMessage( GameObject panel, string hierarchy, ushort msgId )
	{
		setLabelMessage( panel, hierarchy, TBsingleton<MessageManager>.Instance.GetMessage( msgId ) );
	}

	/// <summary>
	/// Unlike setMsgData, this expects the label to exist; it sets the label color to white and
	/// puts MessageManager.blackCode in front of msg.
	/// </summary>
	public static void setLabelMessage( GameObject panel, string hierarchy, string msg ) {
		UILabel label = TBmonoBehaviour.SearchAssignPass<UILabel>( panel.transform, hierarchy );
		label.color = Color.white;
		label.text = MessageManager.blackCode + msg;
	}
	
	public static void setGameObjectOff(
		GameObject panel,
		string	hierarchy
	){
		setGameObjectActive( panel, hierarchy, false );
	}

	public static void setGameObjectOn(
		GameObject panel,
		string	hierarchy
	){
		setGameObjectActive( panel, hierarchy, true );
	}

	public static void setGameObjectActive(
		GameObject	panel,
		string		hierarchy,
		bool		active
	) {
		// A missing object is skipped, so setGameObjectOn and setGameObjectOff do nothing for a
		// path that matches nothing.
		GameObject	go = TBmonoBehaviour.SearchAssignPass( panel.transform, hierarchy );
		if ( null != go ) {
			go.SetActive( active );
		} else {
		
		}
	}
}
