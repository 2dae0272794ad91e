/// <summary>
/// Field attribute with no members or data of its own.
/// </summary>
public class ForceProperGoName : UnityEngine.PropertyAttribute
{

}
