/*
 * Builds the player model as a tree of empty named objects under this component's object and keeps
 * the helmet, shield and sword nodes for callers. It finds any named node later by a depth-first
 * search. InitPlayer must run before the GetNode methods, which search from the model it creates.
 */
using UnityEngine;

/// <summary>
/// Spawns the player's model under its object: a blank body with the nodes the combat uses, the
/// sword in the right hand, the shield in the left and the helmet on the head.
/// </summary>
public class ModelSpawner : MonoBehaviour {

    private GameObject _modelInstance;
    private GameObject _modelHeadInstance;
    private GameObject _modelLeftHandInstance;
    private GameObject _modelRightHandInstance;

    public GameObject ModelInstance {
        get { return _modelInstance; }
    }

    public GameObject ModelHeadInstance {
        get { return _modelHeadInstance; }
    }

    public GameObject ModelLeftHandInstance {
        get { return _modelLeftHandInstance; }
    }

    public GameObject ModelRightHandInstance {
        get { return _modelRightHandInstance; }
    }

    public void InitPlayer(PlayerConfig.PlayerVisual visual) {
        // Node parents each new object under the given transform. The result is PlayerModel >
        // body, with L_Hand holding SparkSpawner and Shield, R_Hand holding ParrySpawner and
        // Sword, and also BloodSpawner, pos_helmet holding Helmet, and L_Foot.
        _modelInstance = Node(transform, "PlayerModel");
        Transform body = Node(_modelInstance.transform, "body").transform;
        GameObject leftHand = Node(body, "L_Hand");
        GameObject rightHand = Node(body, "R_Hand");
        Node(leftHand.transform, "SparkSpawner");
        Node(rightHand.transform, "ParrySpawner");
        Node(body, "BloodSpawner");
        GameObject helmet = Node(body, "pos_helmet");
        GameObject leftFoot = Node(body, "L_Foot");
        _modelHeadInstance = Node(helmet.transform, "Helmet");
        _modelLeftHandInstance = Node(leftHand.transform, "Shield");
        _modelRightHandInstance = Node(rightHand.transform, "Sword");
        // The left shadow follows the left foot and the right shadow the body; a missing prefab is
        // skipped.
        AddShadow(visual.ModelLeftBlobShadow, leftFoot.transform);
        AddShadow(visual.ModelRightBlobShadow, body);
        _modelInstance.AddComponent<AnimationUtil>();
    }

    private static GameObject Node(Transform parent, string nodeName) {
        GameObject node = new GameObject(nodeName);
        node.transform.parent = parent;
        return node;
    }

    private static void AddShadow(GameObject prefab, Transform parent) {
        if (prefab != null) {
            GameObject shadow = Instantiate(prefab) as GameObject;
            shadow.transform.parent = parent;
        }
    }

    public GameObject GetLeftHandNode() {
        return GetNode("L_Hand");
    }

    public GameObject GetLeftHandNode(string nodeName) {
        // Searches below L_Hand, so "Shield" finds the shield node created by InitPlayer.
        return Find(GetLeftHandNode().transform, nodeName);
    }

    public GameObject GetRightHandNode() {
        return GetNode("R_Hand");
    }

    public GameObject GetRightHandNode(string nodeName) {
        return Find(GetRightHandNode().transform, nodeName);
    }

    public GameObject GetNode(string nodeName) {
        return Find(_modelInstance.transform, nodeName);
    }

    /// <summary>
    /// Searches children in order, going through each child's whole subtree before its next
    /// sibling, and the first match wins. With duplicate names, the earliest in that order is
    /// returned. The root itself is never tested, and null means no match.
    /// </summary>
    private static GameObject Find(Transform root, string nodeName) {
        for (int i = 0; i < root.childCount; i++) {
            Transform child = root.GetChild(i);
            if (child.name == nodeName) {
                return child.gameObject;
            }
            GameObject found = Find(child, nodeName);
            if (found != null) {
                return found;
            }
        }
        return null;
    }
}
