/*
 * Rebuilds the TrackedJoint hierarchy under this object so that each joint sits under an enabled
 * joint whose setChildToType names it, creating AddedParentFor objects where no suitable parent
 * exists. It then wraps every joint in a "PAR" copy that becomes the joint's parent, and links the
 * copies through childJoint using a lookup by joint type. Finally it destroys the original
 * TrackedJoint components. The root's rotation is zeroed during the rebuild and restored at the
 * end. Start runs the rebuild only when there is no ModelControllerFollow; otherwise refBody may
 * fall back to that component's refToFollow.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ClinicalLayer
{
    public class RigAdjusterForKinect : MonoBehaviour
    {
        /// <summary>
        /// Reference skeleton whose jointsByChild, keyed by a child joint's type, supplies the type
        /// and, when tPoseZeroRots is false, the rotation given to created parents and wrappers.
        /// </summary>
        public KinectBodyOrientationSensor refBody;
        private TrackedJoint[] joints;
        public bool debug;


        void Start()
        {
            if (!GetComponent<ModelControllerFollow>())
            {
                MakeParentsWithRightOrientation();
            }
        }
        /// <summary>
        /// Originals are collected here and their components destroyed only after all wrappers are
        /// wired, so j stays usable throughout the main loop.
        /// </summary>
        List<TrackedJoint> originalsToDestroy = new List<TrackedJoint>();
        /// <summary>
        /// Holds every created object in creation order: both AddedParentFor parents and PAR
        /// wrappers. The later passes read their TrackedJoint components from this list.
        /// </summary>
        List<GameObject> duplicates = new List<GameObject>();
        List<TrackedJoint> duplicatesJoints = new List<TrackedJoint>();
        /// <summary>
        /// Maps a type to its duplicate; for duplicate types the first entry wins, because later
        /// ones are skipped by the ContainsKey check.
        /// </summary>
        Dictionary<Windows.Kinect.JointType, TrackedJoint> duplicatedJointsBySelf = new Dictionary<Windows.Kinect.JointType, TrackedJoint>();
        /// <summary>
        /// While true, created parents and wrappers get identity rotation instead of copying the
        /// reference joint's rotation; the shown code never sets it to false.
        /// </summary>
        bool tPoseZeroRots = true;
        public void MakeParentsWithRightOrientation()
        {
            if (!enabled) { Debug.LogError("CANCELLING JOINT HIERARCHY ADJUST FOR " + name + " AS MONOBEHAVIOUR DISABLED"); return; }
            print("Adjusting joint hierarchy for " + name);
            if (!refBody) { refBody = GetComponent<ModelControllerFollow>().refToFollow; }

            joints = GetComponentsInChildren<TrackedJoint>();
            // With the root at identity, the identity rotations assigned below are aligned with
            // the rig's own unrotated frame; origRot is put back at the end.
            Quaternion origRot = transform.rotation;
            transform.rotation = Quaternion.identity;

            // Disabling every original means the upward parent search, which accepts only enabled
            // TrackedJoints, finds wrappers or created parents made earlier in this loop, not the
            // originals.
            foreach (var joint in joints) { joint.enabled = false; }

            foreach (var j in joints)
            {
                int countRemoved = 0;
                // Counts the direct children that have no TrackedJoint and appends that count to
                // the joint's name; no child is moved here.
                foreach (Transform child in j.transform)
                {

                    if (child.GetComponent<TrackedJoint>() == null)
                    {
                        if (debug) { print("GameObject " + child.name + " doesn't have TrackedJoint script, reparenting its children to us. (to " + j.name + ")"); }
                        countRemoved++;
                    }
                }
                if (countRemoved > 0)
                {
                    GameObject go = j.gameObject;
                    go.name += "Added children:" + countRemoved;
                }

                // SpineBase keeps its place as the root. The same value also serves as the unset
                // marker of setChildToType in the checks below.
                if (j.thisType != Windows.Kinect.JointType.SpineBase)
                {
                    //restructure jids
                    Transform parent = null;
                    Transform cpt = j.transform.parent;
                    // Walks up from the joint's parent; each pass either accepts an enabled joint
                    // or moves one level higher, until parent is set.
                    while (parent == null)
                    {
                        TrackedJoint ctj = cpt.GetComponent<TrackedJoint>();
                        if (ctj && ctj.enabled)
                        {
                            parent = cpt;
                        }
                        else
                        {
                            cpt = cpt.parent;
                        }
                        bool needsNewParent = false;
                        // Reaching the scene top or this rig's root without an accepted joint, or
                        // accepting one whose setChildToType already names another type, both lead
                        // to a dedicated parent. For example, ShoulderLeft found under a wrapper
                        // set to Neck gets AddedParentFor:ShoulderLeft.
                        if (cpt == null || cpt == transform) { needsNewParent = true; }
                        if (parent != null && ctj.setChildToType != j.thisType) { needsNewParent = true; }
                        if (needsNewParent)
                        {
                            if (debug) { print("creating a new parent for " + j.thisType + " as no proper parents are available"); }
                            GameObject pointerParent = new GameObject("AddedParentFor:" + j.thisType);
                            TrackedJoint newtj = pointerParent.AddComponent<TrackedJoint>();
                            // Shoulder parents take the rig root's x and the shoulder's y and z,
                            // placing them on the body's centre line. For example, root x 0 and
                            // shoulder (0.2, 1.4, 0.1) give (0, 1.4, 0.1).
                            if (j.thisType == Windows.Kinect.JointType.ShoulderLeft || j.thisType == Windows.Kinect.JointType.ShoulderRight)
                            {

                                Vector3 mppos = transform.position, jpos = j.transform.position;
                                Vector3 newpos = new Vector3(mppos.x, jpos.y, jpos.z);
                                pointerParent.transform.position = newpos;
                            }
                            else
                            {
                                pointerParent.transform.position = j.transform.position;
                            }

                            // The new parent takes the type of the reference joint that has j's
                            // type as its child, so it stands in for j's anatomical parent.
                            // Created parents that end up typed SpineBase are repositioned by the
                            // final pass.
                            if (refBody.jointsByChild.ContainsKey(j.thisType))
                            {
                                if (!tPoseZeroRots)
                                {
                                    pointerParent.transform.rotation = refBody.jointsByChild[j.thisType].transform.rotation;
                                }
                                else
                                {
                                    pointerParent.transform.rotation = Quaternion.identity;

                                }

                                newtj.thisType = refBody.jointsByChild[j.thisType].thisType;
                            }
                            else
                            {
                                if (debug) Debug.LogError(name + ": ref missing joint child " + j.thisType + ".");
                            }

                            if (ctj && ctj.enabled)
                            {
                                TrackedJoint ptj = ctj;
                                // Only a parent whose setChildToType is still SpineBase, meaning
                                // unset, is claimed. Its children are parked on a temporary object
                                // while it is re-rotated, so they keep their world poses.
                                if (ptj.setChildToType == Windows.Kinect.JointType.SpineBase)
                                {
                                    ptj.setChildToType = newtj.thisType;
                                    Transform pt = ptj.transform;
                                    Transform reparent = new GameObject("temp").transform;
                                    while (pt.childCount > 0) { pt.GetChild(0).parent = reparent; }
                                    if (!tPoseZeroRots)
                                    {

                                        pt.rotation = refBody.jointsByChild[newtj.thisType].transform.rotation;
                                    }
                                    else
                                    {
                                        pt.rotation = Quaternion.identity;
                                    }

                                    while (reparent.childCount > 0) { reparent.GetChild(0).parent = pt; }
                                    GameObject.DestroyImmediate(reparent.gameObject);

                                    pointerParent.transform.parent = pt;
                                }
                                else if (debug)
                                {
                                    Debug.LogWarning("Cannot be child for this joint, has something else set already. base:" + ptj);
                                }

                                // Either way, the created parent ends up under the joint the
                                // search found.
                                pointerParent.transform.parent = ptj.transform;
                            }
                            else
                            {
                                if (debug) { Debug.LogWarning(j.thisType + ": Could not find any parent with joint script for created parent. Just using old one (may not work well)"); }
                                // With no enabled joint above, the created parent simply takes j's
                                // current parent.
                                pointerParent.transform.parent = j.transform.parent;
                            }
                            // Setting parent ends the search. The created parent names j as its
                            // child and joins duplicates, so the later passes link it by type.
                            parent = pointerParent.transform;
                            newtj.setChildToType = j.thisType;
                            duplicates.Add(pointerParent);
                        }
                        else
                        {
                            if (debug && parent)
                            {
                                bool setType = ctj && ctj.setChildToType == j.thisType;
                                if (setType)
                                {
                                    print(cpt + " does have right type of child for " + j + ":" + setType + " :" + parent.GetComponent<TrackedJoint>().childJoint.thisType);
                                }
                                else
                                {
                                    Debug.LogWarning("baad:" + parent.GetComponent<TrackedJoint>());

                                }
                            }

                        }

                    }
                    // Whether the parent was found or created, it is marked as parenting j's type
                    // before j is moved under it.
                    parent.GetComponent<TrackedJoint>().setChildToType = j.thisType;

                    j.transform.parent = parent;

                    if (debug) { Debug.LogWarning("Moved " + j.thisType + " to " + parent); }
                }
                // Every joint, SpineBase included, gets an enabled copy that will wrap it. The
                // copy records the original's child type, so the linking pass can connect wrapper
                // to wrapper.
                GameObject dupe = Instantiate(j.gameObject);
                dupe.transform.position = j.transform.position;
                duplicates.Add(dupe);
                dupe.GetComponent<TrackedJoint>().enabled = true;

                //restructure joints
                if (j.childJoint)
                {
                    Windows.Kinect.JointType childType = j.childJoint.thisType;

                    dupe.GetComponent<TrackedJoint>().setChildToType = childType;
                    if (debug) { print(j.name + dupe.GetComponent<TrackedJoint>().setChildToType); }
                }
                // Instantiate copies the whole subtree, so the copy is emptied here.
                // DestroyImmediate is needed because a deferred Destroy would leave childCount
                // unchanged and this loop would not end.
                while (dupe.transform.childCount > 0)
                {
                    DestroyImmediate(dupe.transform.GetChild(0).gameObject);
                }

                dupe.transform.parent = j.transform.parent;
                // Only wrappers of joints that have a childJoint get a new rotation; the rest keep
                // the rotation they were instantiated with.
                if (j.childJoint)
                {
                    if (!tPoseZeroRots)
                    {
                        dupe.transform.rotation = refBody.jointsByChild[j.childJoint.thisType].transform.rotation;
                    }
                    else
                    {
                        dupe.transform.rotation = Quaternion.identity;

                    }
                }

                // Reparenting keeps the original's world pose, so the wrapper now sits between the
                // original and its previous parent.
                j.transform.parent = dupe.transform;

                originalsToDestroy.Add(j);

                dupe.name = "PAR" + dupe.name +" t:"+ j.thisType;
            }

            foreach (var item in duplicates)
            {
                duplicatesJoints.Add(item.GetComponent<TrackedJoint>());
            }

            //get lookup table
            foreach (var dupedTJ in duplicatesJoints)
            {
                if (!duplicatedJointsBySelf.ContainsKey(dupedTJ.thisType))
                {
                    duplicatedJointsBySelf.Add(dupedTJ.thisType, dupedTJ);
                }
            }
            //reassign things that have a setChildToType
            foreach (var dupe in duplicates)
            {
                TrackedJoint tj = dupe.GetComponent<TrackedJoint>();
                // SpineBase doubles as "no child set", so such entries are skipped; as a result no
                // wrapper can be linked to a SpineBase child.
                if (tj.setChildToType != Windows.Kinect.JointType.SpineBase)
                {
                    if (debug) { Debug.LogWarning("Finding child for " + tj.thisType); }
                    if (!duplicatedJointsBySelf.ContainsKey(tj.setChildToType))
                    {
                        if (debug) { print(tj.setChildToType + " not found"); }
                    }
                    else
                    {

                        // A joint whose recorded child type equals its own type would otherwise be
                        // linked to itself, or to the first duplicate of that type.
                        if (tj.setChildToType != tj.thisType)
                        {
                            tj.childJoint = duplicatedJointsBySelf[tj.setChildToType];
                            if (debug) { print("child type:" + tj.setChildToType + " result:" + tj.childJoint.thisType + " name: " + tj.childJoint.name); }
                        }
                        else
                        {
                            Debug.LogWarning("Avoided " + tj.name + " obtaining itself as its child joint");
                        }
                    }
                }
            }

            foreach (var j in duplicatesJoints)
            {

                // A created parent typed SpineBase is moved to the position and parent of the
                // first real SpineBase duplicate. Its children are parked on a temporary object so
                // they keep their world poses instead of moving with it.
                if (j.thisType == Windows.Kinect.JointType.SpineBase && j.name.Contains("AddedParentFor"))
                {
                    TrackedJoint other = null;
                    foreach (var f in duplicatesJoints)
                    {
                        if (f.thisType == j.thisType && !f.name.Contains("AddedParentFor"))
                        {
                            if (debug) { print("Found better position for created parent " + j.name + ": position of " + f.name); }

                            other = f;
                            break;
                        }

                    }
                    if (other != null)
                    {


                        Transform from = j.transform;
                        Transform reparent = new GameObject("temp").transform;
                        while (from.childCount > 0)
                        {
                            from.GetChild(0).parent = reparent;
                        }


                        from.position = other.transform.position;
                        from.parent = other.transform.parent;


                        while (reparent.childCount > 0) { reparent.GetChild(0).parent = from; }


                        GameObject.DestroyImmediate(reparent.gameObject);


                    }
                }
            }
            // Only the TrackedJoint components are destroyed, not their GameObjects, so the
            // original bones stay in place under their wrappers with an OrigJoint suffix on their
            // names.
            while (originalsToDestroy.Count > 0)
            {
                originalsToDestroy[0].name += "OrigJoint";
                DestroyImmediate(originalsToDestroy[0]);
                originalsToDestroy.RemoveAt(0);
            }
            transform.rotation = origRot;

            // After the rebuild the joints array holds destroyed components, so debug mode
            // re-collects it to cover the wrappers and created parents drawn in Update.
            if (debug) { joints = GetComponentsInChildren<TrackedJoint>(); }
        }

        private void Update()
        {
            // Draws a yellow line from each joint to its childJoint every frame, only in debug
            // mode.
            if (!debug) return;
            foreach (var item in joints)
            {
                if (item.childJoint != null)
                    Debug.DrawLine(item.transform.position, item.childJoint.transform.position, Color.yellow);
            }
        }
    }
}
