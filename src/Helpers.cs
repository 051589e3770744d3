/*
 * Static helpers in four groups. The reflection helpers look up and create types by namespace
 * prefix plus class name, and search only the assembly that holds Helpers. GetClasses lists the
 * class names of one namespace, and CheckClassName tests names against that list. The math and
 * world helpers stand alone. Sort orders level and boss data by their numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.data;

public static class Helpers
{
    #region REFLECTION
    public static Type FindType(string namespacePrefix, string className)
    {
        if (string.IsNullOrEmpty(className))
        {
            return null;
        }
        // The prefix is joined as is, so it must end with its dot: "A.B." and "C" look up "A.B.C".
        // An unknown name gives null.
        return typeof(Helpers).Assembly.GetType(namespacePrefix + className);
    }

    /// <summary>
    /// A missing type logs an error and returns default(T). Activator picks the constructor that
    /// matches args and throws when none does.
    /// </summary>
    public static T CreateInstance<T>(string namespacePrefix, string className, params object[] args)
    {
        Type type = FindType(namespacePrefix, className);
        if (type == null)
        {
            Debug.LogError(string.Format("Class {0}{1} not found", namespacePrefix, className));
            return default(T);
        }
        return (T)Activator.CreateInstance(type, args);
    }

    /// <summary>
    /// Only an exact namespace match counts, so classes in sub-namespaces are left out.
    /// </summary>
    public static List<string> GetClasses(string namespaceName)
    {
        List<string> classes = new List<string>();
        Type[] types = typeof(Helpers).Assembly.GetTypes();
        for (int i = 0; i < types.Length; i++)
        {
            if (types[i].IsClass && types[i].Namespace == namespaceName)
            {
                classes.Add(types[i].Name);
            }
        }
        return classes;
    }

    public static bool CheckClassName(ref List<string> classes, string className)
    {
        // A null list counts as not containing the name.
        return classes != null && classes.Contains(className);
    }
    #endregion

    #region MATH
    /// <summary>
    /// The result is not clamped: with min 10 and max 20, the value 15 gives 0.5 and 25 gives 1.5.
    /// Equal bounds return 0 rather than dividing by zero.
    /// </summary>
    public static float Map01(float value, float min, float max)
    {
        if (Mathf.Approximately(max, min))
        {
            return 0f;
        }
        return (value - min) / (max - min);
    }

    public static bool IsApproximately(this float value, float other, float tolerance)
    {
        return Mathf.Abs(value - other) <= tolerance;
    }

    public static bool IsVectorApproximately(Vector3 a, Vector3 b, float tolerance)
    {
        return a.x.IsApproximately(b.x, tolerance) && a.y.IsApproximately(b.y, tolerance) && a.z.IsApproximately(b.z, tolerance);
    }

    /// <summary>
    /// The point is projected onto the segment and clamped to its ends. For a segment from (0,0,0)
    /// to (10,0,0) and a point at (15,3,0), the dot product is 150 and the squared length is 100,
    /// so t = 1.5 clamps to 1 and the result is (10,0,0). A zero-length segment returns its start.
    /// </summary>
    public static Vector3 GetClosestPoint2Line(Vector3 lineStart, Vector3 lineEnd, ref Vector3 point)
    {
        Vector3 line = lineEnd - lineStart;
        float lengthSqr = line.sqrMagnitude;
        if (lengthSqr <= 0f)
        {
            return lineStart;
        }
        float t = Mathf.Clamp01(Vector3.Dot(point - lineStart, line) / lengthSqr);
        return lineStart + line * t;
    }
    #endregion

    #region WORLD
    public static bool IsWithinViewport(Camera camera, Vector3 position)
    {
        Vector3 viewport = camera.WorldToViewportPoint(position);
        // z > 0 rejects points behind the camera. The 0..1 bounds include the screen edges.
        return viewport.z > 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
    }

    /// <summary>
    /// Both ends are raised by heightOffset and a sphere of the given radius is swept between them;
    /// the target is visible only when nothing on layerMask is hit. Coincident points count as
    /// visible.
    /// </summary>
    public static bool CheckStraightRaycastVisibility(Vector3 from, Vector3 to, int layerMask, float radius, float heightOffset, RaycastHit[] hits)
    {
        Vector3 origin = from + Vector3.up * heightOffset;
        Vector3 direction = to + Vector3.up * heightOffset - origin;
        float distance = direction.magnitude;
        if (distance <= 0f)
        {
            return true;
        }
        return Physics.SphereCastNonAlloc(origin, radius, direction / distance, hits, distance, layerMask) == 0;
    }
    #endregion

    #region SORTING
    public static void Sort<T>(List<T> list)
    {
        // Items that are neither level nor boss data all sort as 0.
        list.Sort((a, b) => GetSortNumber(a).CompareTo(GetSortNumber(b)));
    }

    private static int GetSortNumber(object item)
    {
        LevelData level = item as LevelData;
        if (level != null)
        {
            return level.GetLevelNumber;
        }
        BossData boss = item as BossData;
        if (boss != null)
        {
            return boss.GetNumber;
        }
        return 0;
    }
    #endregion
}
