/*
 * Inspector-only holder of a CSV asset, a template asset, a target class name, a script folder and
 * a create flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CSVParser:MonoBehaviour
{
    public bool create;

    public TextAsset csvFile;
    public TextAsset templateFile;
    public string parsedClassName = "CSVParsed";
    public string scriptFolder = "/CSVData/";


}
