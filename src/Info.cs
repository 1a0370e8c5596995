/*
 * Generic base that gives each configuration type a static JsonUtility loader.
 */
using UnityEngine;
using Facebook.Unity;

public class Info< T > where T : class
{
    public static T LoadFromJson( string json )
    {
        return JsonUtility.FromJson< T >( json );
    }
}
