/*
 * Static helpers for scene objects, debug drawing and data conversion, plus layer masks built once
 * when the class is first used. The child search and layer setter walk the object's whole
 * hierarchy with GetComponentsInChildren. The drawing helpers use Debug.DrawLine and place points
 * on the XZ plane. The Base64 pair converts through UTF-8 so the two calls round-trip. The mask
 * fields turn layer names into bit masks for raycasts and NavMesh queries.
 */
using UnityEngine;
using System;
using System.Text;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;


public static class Utility
{


    /// <summary>
    /// 找到child的gameobject
    /// </summary>
    /// <param name="fromGameObject">父物件</param>
    /// <param name="withName">子物件名稱</param>
    public static GameObject GetChildGameObject(GameObject fromGameObject, string withName) {
        // GetComponentsInChildren includes the object's own transform and, by default, skips
        // inactive children, so the root can match and hidden children cannot.
        Transform[] allTransforms = fromGameObject.transform.GetComponentsInChildren<Transform>();

        foreach (Transform transform in allTransforms) {

            if (transform.gameObject.name == withName) {
                return transform.gameObject;
            }

        }

        return null;

    }

    //set child layer
    public static GameObject SetLayer(GameObject obj, int layer) {
        obj.layer = layer;
        // The result also contains obj's own transform, so obj gets the layer again here; inactive
        // children are not included and keep their old layer.
        Transform[] transforms = obj.transform.GetComponentsInChildren<Transform>();
        foreach (var t in transforms) {
            t.gameObject.layer = layer;
        }
        return obj;
    }

    /// <summary>
    /// 設置GameObject層級
    /// </summary>
    public static void Attach(GameObject parent, GameObject child) {
        // Assigning parent keeps the world pose, so the next two lines snap the child onto the
        // parent's origin and rotation; scale is left as it was.
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// 計算水平角度
    /// </summary>
    public static float HorizontalAngle(Vector3 direction) {
        // Angle is in degrees from +Z toward +X: (0,0,1) gives 0, (1,0,0) gives 90, and the result
        // lies between -180 and 180; y is ignored.
        return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
    }

    //Return a Unique key for every device
    public static string GetMacAddress() {
        System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

        for (int c = 0; c < nics.Length; c++) {
            string mac = nics[c].GetPhysicalAddress().ToString();
            // Adapters are tried in the order the system lists them, and the first non-empty
            // hardware address string is returned.
            if (mac != string.Empty)
                return mac;
        }

        return string.Empty;
    }

    /// <summary>
    /// String轉Base64
    /// </summary>
    /// <returns>The to base64.</returns>
    /// <param name="str">String.</param>
    public static string StrToBase64(string str) {
        byte[] buf = System.Text.Encoding.UTF8.GetBytes(str);
        return Convert.ToBase64String(buf);
    }

    /// <summary>
    /// Base64轉String
    /// </summary>
    /// <returns>The to string from base64.</returns>
    /// <param name="base64">Base64.</param>
    public static string Base64ToStr(string base64) {
        // FromBase64String throws a FormatException when the input is not valid Base64.
        return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
    }

    /// <summary>
    /// 畫前方向Debug線
    /// </summary>
    /// <param name="org">Org.</param>
    /// <param name="q">方向</param>
    /// <param name="r">長度</param>
    public static void DebugDrawForward(Vector3 org, Quaternion q, float r, Color color) {
        var forward = q * Vector3.forward;
        Debug.DrawLine(org, org + r * forward, color);
    }

    /// <summary>
    /// 角色最後一次使用的技能ID
    /// </summary>
    /// <param name="chara"></param>
    /// <returns></returns>
    public static int GetCharaLastSkill(Character chara) {
        int attackID = -1;
        // Only SkillAttack1 is checked: a non-null cooldown gives 1, anything else gives -1.
        if (chara.GetSkillCDTime(Character.AttackType.SkillAttack1) != null) {
            attackID = 1;
        }

        return attackID;
    }

    /// <summary>
    /// 畫Circle，皆為XZ平面
    /// </summary>
    /// <param name="org">原點</param>
    /// <param name="r">半徑</param>
    /// <param name="color">顏色</param>
    /// <param name="stepDeg">角度可分割定義</param>
    public static void DebugDrawCircle(Vector3 org, float r, Color color, float stepDeg = 15) {
        var prevPos = new Vector3(getPosX(org, r, 0), org.y, getPosZ(org, r, 0));
        // With the default 15 degrees there are 24 segments, and the last one ends at 360 degrees,
        // which closes the circle. If the step does not divide 360, for example 50, the loop stops
        // at 350 degrees.
        for (int i = 1; i <= 360 / stepDeg; i++) {
            var newPos = new Vector3(getPosX(org, r, stepDeg * i), org.y, getPosZ(org, r, stepDeg * i));
            Debug.DrawLine(prevPos, newPos, color);
            prevPos = newPos;
        }
    }

    static float getPosX(Vector3 org, float r, float deg) {
        var rad = deg * Mathf.Deg2Rad;
        // For r = 2 and 0 degrees the point is org.x + 2; at 90 degrees cosine is zero and x
        // returns to org.x while getPosZ gives org.z + 2.
        return (r * Mathf.Cos(rad) + org.x);
    }

    static float getPosZ(Vector3 org, float r, float deg) {
        var rad = deg * Mathf.Deg2Rad;
        return (r * Mathf.Sin(rad) + org.z);
    }

    /// <summary>
    /// Layer numbers are looked up once when the class is initialised, so the named layers must
    /// exist in the project's layer settings.
    /// </summary>
    public static LayerMask OnlyGround = 1 << LayerMask.NameToLayer("Ground");
    public static LayerMask OnlyWall = 1 << LayerMask.NameToLayer("Wall");
    /// <summary>
    /// StaticLayer ORs the Wall and Ground bits, so one raycast can hit either kind of static
    /// geometry.
    /// </summary>
    public static LayerMask StaticLayer = 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Ground");
    public static int NavDefaultLayer = 1 << NavMesh.GetNavMeshLayerFromName("Default");
    /// <summary>
    /// Combines all four NGUI layers into one mask.
    /// </summary>
    public static int NGUILayer = 1 << LayerMask.NameToLayer("NGUI1") | 1 << LayerMask.NameToLayer("NGUI2") | 1 << LayerMask.NameToLayer("NGUI3") | 1 << LayerMask.NameToLayer("NGUI4");
    public static int MobLayer = 1 << LayerMask.NameToLayer("Mob");
}
