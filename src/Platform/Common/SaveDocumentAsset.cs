using UnityEngine;

/**
 * Asset that can hold save documents.
 */
public class SaveDocumentAsset : ScriptableObject
{
	/**
	 * Internal data.
	 * 
	 * @note should be serializable.
	 */
	[HideInInspector]
	public byte[] _data;
	
	/**
	 * Gets/sets document.
	 */
	public SaveDocument Document
	{
		get
		{
			// Parses a new document on every get. Edits persist only once assigned back.
			return SaveDocument.FromRawBytes(_data);
		}
		
		set
		{
			_data = value.ToRawBytes();
		}
	}
}
