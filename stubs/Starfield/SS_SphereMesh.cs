// Stand-in for the starfield asset's SS_SphereMesh: the game only uses its type name to label generated meshes.
public static class SS_SphereMesh
{
}
