/*
 * In the editor, ticking ApplyCopy copies each collider object found under parent into this
 * hierarchy. Each copy is placed under the transform named like the source's parent and keeps its
 * local position, rotation and scale.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CCopyColliders : MonoBehaviour {

    public Transform parent;
    public List<Collider> colliders = new List<Collider>();
    public bool ApplyCopy ;

    void Update (){

        if( ApplyCopy ) {
            // Cleared at once, so each tick of the box copies only one time.
            ApplyCopy = false;

            foreach( Collider c in parent.GetComponentsInChildren<Collider>() ) {
                // An object is copied once, at its first collider: the copy carries all of them.
                if( c.transform.parent != null && c == c.GetComponent<Collider>() ) {
                    string name = c.transform.parent.name;
                    Transform t = findRecursiveTransform( name, transform );
                    // When no transform with that name exists here, the name is logged and that
                    // collider is skipped.
                    if( t == null ) {
                        Debug.Log("ERROR "+name);
                        continue;
                    }

                    GameObject copy = Instantiate( c.gameObject );
                    copy.name = c.name;
                    copy.transform.parent = t;
                    copy.transform.localPosition = c.transform.localPosition;
                    copy.transform.localScale = c.transform.localScale;
                    copy.transform.localRotation = c.transform.localRotation;
                }
            }
        }

    }

    /// <summary>
    /// Returns trans itself when its name matches. Otherwise it returns the first match found
    /// depth-first in child order, or null if there is none.
    /// </summary>
    Transform findRecursiveTransform( string targetTransformName, Transform trans ) {
        if( trans.name == targetTransformName )
            return trans;

        foreach( Transform t in trans ) {
            if( t == trans ) {
            }else {
                Transform tt = findRecursiveTransform( targetTransformName, t );
                if( tt != null ) {
                    return tt;
                }
            }
        }
        return null;
    }
}
