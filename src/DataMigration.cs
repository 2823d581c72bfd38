/*
 * Runs Migrate once from Awake, which only logs an end marker, then removes the component in
 * Start.
 */
using UnityEngine;

public class DataMigration : MonoBehaviour
{
	private string m_DataPath;

	private void Start()
	{
		Destroy(this);
	}

	private void Awake()
	{
		m_DataPath = Application.persistentDataPath;
		Migrate();
	}

	public void Migrate()
	{
		Debug.Log("--------------------------End MIGRATION----------------------------------");
	}
}
