/*
 * Reads JSON text from Resources or from disk, decodes it into a string-keyed dictionary, and
 * hands that to an IJsonSerializable<T> decoder to build each object. LoadJsonDirectory returns
 * one T per file. On disk it finds .txt files recursively through GetFilesPathInDirectory_LL and
 * loads each with LoadJson. The other methods read, write and delete files and directories with
 * System.IO.
 */
using UnityEngine;
using System.IO;
using	System.Collections.Generic;
using	TalreLin.Geometry.Json;

namespace TalreLin.Geometry.Utilities
{
public static class	FileUtility	
{
	public static List<T>	LoadJsonDirectory<T>(IJsonSerializable<T> _decodeur , string	_path, bool _interne)
	{
        Dictionary<string, object>	decode	=	new Dictionary<string, object>();

        List<T>	LvMap	=	new List<T>();
        if (_interne)
        {

            UnityEngine.Object[]	LoadObjects	=	Resources.LoadAll(_path);

            for (int i = 0; i < LoadObjects.Length; i++)
            {
                // Every asset under _path is cast to TextAsset, so a non-text asset there makes
                // the cast throw.
                string	str	=	((TextAsset)(LoadObjects[i])).text;

                // A non-dictionary result is only logged. The cast below still runs: it throws for
                // a non-null result, and null reaches the decoder as null.
                if (!(Json.Json.Deserialize(str) is Dictionary<string, object>))
                {
                    Debug.Log("erreur dans le fichier numero " + (i).ToString() + " du dossier " + _path);
                }

                decode	=	(Dictionary<string, object>)Json.Json.Deserialize(str);
                LvMap.Add(_decodeur.Deserialize(decode));
            }
        }
        else
        {
            List<string>	Lstr	=	new List<string>();
            // A missing directory leaves Lstr empty, so the result is an empty list.
            GetFilesPathInDirectory_LL(ref Lstr, _path, true, "*.txt");

            for (int i = 0; i < Lstr.Count; i++)
            {
                LvMap.Add(LoadJson(_decodeur, Lstr[i], false));
            }
        }

			
		return LvMap;
	}
	
	public static T LoadJson<T>(IJsonSerializable<T> _decodeur , string	_path, bool _interne = true)
	{
        string	ContentFichier	=	"";
        Dictionary<string, object>	decode	=	new Dictionary<string, object>();
        if (_interne)
        {
            // A missing or non-text resource makes the as-cast yield null, and reading .text from
            // it then throws.
            ContentFichier		=	(Resources.Load(_path) as TextAsset).text;
        }
        else
        {
            ContentFichier = LoadFileInTxt(_path);
        }

       
        decode		=	(Dictionary<string, object>)Json.Json.Deserialize(ContentFichier);				
                
		return _decodeur.Deserialize(decode);	
	}
	
	
	public static string LoadFileInTxt(string _FileName, bool _interne = false)
	{
		using (var reader = new StreamReader(_FileName)) 
		{
			return reader.ReadToEnd();
		}		
	}
	
	public static void	SaveTxtInFile(string	_Txt, string _FileName, bool _Internal = false) 
	{
		// A StreamWriter opened on a path creates the file or overwrites it.
		using (var writer = new StreamWriter(_FileName)) 
		{
			writer.Write(_Txt);
		}		
	}
	
	
	public static	bool DestroyDirectory(string	_path)
	{
        if (Directory.Exists(_path))
        {
            Directory.Delete(_path, true);
            return true;
        }

        return false;
	}
	
	/// <summary>
	/// Deletes an asset file given by its project path, which starts with the data folder
	/// ("Assets/Resources/...").
	/// </summary>
	public static void	DestroyAsset(string	_path)
	{
		// Drops everything up to the first '/', since dataPath already ends in the data folder.
		// For example, "Assets/Resources/a.txt" becomes dataPath + "Resources/a.txt", and a path
		// with no '/' is kept whole.
		string file = Path.Combine(Application.dataPath, _path.Substring(_path.IndexOf('/') + 1));
		if (File.Exists(file))
			File.Delete(file);
	}
	
    /// <summary>
    /// Appends full paths depth-first: this directory's files first, then each subdirectory's when
    /// _recur is set. An empty _options means no search pattern.
    /// </summary>
    private	static void	GetFilesPathInDirectory_LL(	ref List<string>	_LSz, string	_path, bool	_recur = false, 
                                                    string	_options = "")
    {
        if (Directory.Exists(_path))
        {
            DirectoryInfo	Di	=	new DirectoryInfo(_path);

            FileInfo[]	F	=	null;

            if (_options == "")
            {
                F	=	Di.GetFiles();
            }
            else
            {
                F	=	Di.GetFiles(_options);
            }

            for (int i = 0; i < F.Length; i++)
            {
                _LSz.Add(F[i].FullName);
            }

            if (_recur)
            {
                DirectoryInfo[]	SubDi	=	Di.GetDirectories();

                for (int i = 0; i < SubDi.Length; i++)
                {
                    GetFilesPathInDirectory_LL(ref _LSz, SubDi[i].FullName, _recur, _options);
                }
            }
        }
    }

	public	static bool	CreateDirectory(string	_path)
	{
        // Creates any missing parent directories and succeeds when the directory already exists.
        // Errors surface as exceptions, so true is the only return value.
        Directory.CreateDirectory(_path);
        return true;
	}	
}
}
