namespace editor
{
    /// <summary>
    /// Created by SaveDiagram and MenuItem_Click; neither uses a member of it.
    /// </summary>
    class Save
    {
    }
}
