/*
 * Serializable data holders: one wraps a Vector3 array, two group named float fields.
 */
using UnityEngine;
using System;

[Serializable]
public class vertex_class{ public Vector3 []vertices;}
[Serializable]
public class value16bit_class{ public float hi;public float lo;}
[Serializable]
public class value24bit_class{ public float hi2;public float hi;public float lo;}
