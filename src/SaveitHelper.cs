using UnityEngine;

public class SaveitHelper : ScriptableObject{
	//you can change manully
	public static string PASSWORD="CHANGE_ME_PASSWORD";
	public static void Savedata(string file,string key,object value){
	}
	public static object Loaddata(string file,string key){
		return null;
	}
	
}
