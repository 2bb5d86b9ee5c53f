namespace C5
{
    /// <summary>
    /// A delegate for functions of zero variables.
    /// </summary>
    /// <typeparam name="R">The return type</typeparam>
    /// <returns>The function value</returns>
    internal delegate R Fun<R>();


    /// <summary>
    /// A delegate for functions of one variable
    /// </summary>
    /// <typeparam name="A1">The type of the first variable</typeparam>
    /// <typeparam name="R">The return type</typeparam>
    /// <param name="x1">The first variable</param>
    /// <returns>The function value</returns>
    public delegate R Fun<A1, R>(A1 x1);


    /// <summary>
    /// A delegate for functions of two variables
    /// </summary>
    /// <typeparam name="A1">The type of the first variable</typeparam>
    /// <typeparam name="A2">The type of the second variable</typeparam>
    /// <typeparam name="R">The return type</typeparam>
    /// <param name="x1">The first variable</param>
    /// <param name="x2">The second variable</param>
    /// <returns>The function value</returns>
    internal delegate R Fun<A1, A2, R>(A1 x1, A2 x2);


    /// <summary>
    /// A delegate for functions of three variables
    /// </summary>
    /// <typeparam name="A1">The type of the first variable</typeparam>
    /// <typeparam name="A2">The type of the second variable</typeparam>
    /// <typeparam name="A3">The type of the third variable</typeparam>
    /// <typeparam name="R">The return type</typeparam>
    /// <param name="x1">The first variable</param>
    /// <param name="x2">The second variable</param>
    /// <param name="x3">The third variable</param>
    /// <returns>The function value</returns>
    internal delegate R Fun<A1, A2, A3, R>(A1 x1, A2 x2, A3 x3);


    /// <summary>
    /// A delegate for functions of four variables
    /// </summary>
    /// <typeparam name="A1">The type of the first variable</typeparam>
    /// <typeparam name="A2">The type of the second variable</typeparam>
    /// <typeparam name="A3">The type of the third variable</typeparam>
    /// <typeparam name="A4">The type of the fourth variable</typeparam>
    /// <typeparam name="R">The return type</typeparam>
    /// <param name="x1">The first variable</param>
    /// <param name="x2">The second variable</param>
    /// <param name="x3">The third variable</param>
    /// <param name="x4">The fourth variable</param>
    /// <returns>The function value</returns>
    internal delegate R Fun<A1, A2, A3, A4, R>(A1 x1, A2 x2, A3 x3, A4 x4);

}
