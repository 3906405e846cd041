namespace CompareFolders
{
    /// <summary>
    /// Receives each batch of results and errors that the engine reports.
    /// </summary>
    delegate void ProgressDelegate(ComparisonProgress oProgress);

    /// <summary>
    /// Asked by the engine whether the run should stop.
    /// </summary>
    delegate bool ShouldCancelDelegate();
}
