/*
 * Renames this GameObject at wake to a random entry from a fixed list of names.
 */
using UnityEngine;

public class RandomName : MonoBehaviour
{
    public TextAsset textFile;
    string[] names=new string[] {"小龙","小虎","小猫","小猪","小狗","小花"};
    private void Awake()
    {
        gameObject.name = names[Random.Range(0,names.Length)];
    }
}
