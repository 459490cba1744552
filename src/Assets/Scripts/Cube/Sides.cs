// The cube's six faces.
public enum Sides {
    up, down, left, right, front, back
}
