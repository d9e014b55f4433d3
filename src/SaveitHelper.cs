/*
 * Stores single values as JSON in PreviewLabs.PlayerPrefs under the name file + "/" + key,
 * flushing to storage after each write.
 */
using UnityEngine;

public class SaveitHelper : ScriptableObject{
	//you can change manully
	public static string PASSWORD="CHANGE_ME_PASSWORD";
	public static void Savedata(string file,string key,object value){
		// Wrapping the value in a one-element array gives every value, even a bare number or
		// string, a JSON array container; Loaddata unwraps element 0.
		PreviewLabs.PlayerPrefs.SetString(file + "/" + key, LitJson.JsonMapper.ToJson(new object[] { value }));
		PreviewLabs.PlayerPrefs.Flush();
	}
	public static object Loaddata(string file,string key){
		string json = PreviewLabs.PlayerPrefs.GetString(file + "/" + key, string.Empty);
		if(json.Length == 0) return null;
		return LitJson.JsonMapper.ToObject(json)[0];
	}
	
}
