using UnityEngine;

public static class UIUtils
{
    /// <summary>
    /// Leaves exactly count children in the grid, cloning the first child or removing the last
    /// ones. A grid without children has nothing to clone and is left as it is.
    /// </summary>
    public static void ResizeGridItems(GameObject grid, int count)
    {
        Transform gridTrans = grid.transform;
        if (gridTrans.childCount == 0)
        {
            return;
        }
        while (gridTrans.childCount < count)
        {
            Object.Instantiate(gridTrans.GetChild(0).gameObject, gridTrans);
        }
        // Removed at once, so childCount is right before the next frame.
        while (gridTrans.childCount > count)
        {
            Object.DestroyImmediate(gridTrans.GetChild(gridTrans.childCount - 1).gameObject);
        }
    }
}
