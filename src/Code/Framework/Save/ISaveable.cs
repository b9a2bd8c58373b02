/// <summary>
/// Lets a type write its state into a SaveObject within a SaveDocument, and read it back.
/// </summary>
public interface ISaveable
{
	void Save (SaveObject saveObject,SaveDocument document);
	void Load (SaveObject saveObject,SaveDocument document);
}
