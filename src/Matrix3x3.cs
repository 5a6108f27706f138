/// <summary>
/// A 3x3 matrix, declared by BookFlipEffect and not used yet.
/// </summary>
public struct Matrix3x3
{
}
