namespace C5
{
    /// <summary>
    /// A delegate for procedures with zero arguments
    /// </summary>
    internal delegate void Act();


    /// <summary>
    /// A delegate for procedures/actions with one argument. Same signature as System.Action in the base library.
    /// </summary>
    /// <typeparam name="A1">The type of the argument</typeparam>
    /// <param name="x1">The procedure argument</param>
    public delegate void Act<A1>(A1 x1);

    /// <summary>
    /// A delegate for procedures with two arguments
    /// </summary>
    /// <typeparam name="A1">The type of the first argument</typeparam>
    /// <typeparam name="A2">The type of the second argument</typeparam>
    /// <param name="x1">The first argument</param>
    /// <param name="x2">The second argument</param>
    internal delegate void Act<A1, A2>(A1 x1, A2 x2);


    /// <summary>
    /// A delegate for procedures with three arguments
    /// </summary>
    /// <typeparam name="A1">The type of the first argument</typeparam>
    /// <typeparam name="A2">The type of the second argument</typeparam>
    /// <typeparam name="A3">The type of the third argument</typeparam>
    /// <param name="x1">The first argument</param>
    /// <param name="x2">The second argument</param>
    /// <param name="x3">The third argument</param>
    internal delegate void Act<A1, A2, A3>(A1 x1, A2 x2, A3 x3);


    /// <summary>
    /// A delegate for procedures with four arguments
    /// </summary>
    /// <typeparam name="A1">The type of the first argument</typeparam>
    /// <typeparam name="A2">The type of the second argument</typeparam>
    /// <typeparam name="A3">The type of the third argument</typeparam>
    /// <typeparam name="A4">The type of the fourth argument</typeparam>
    /// <param name="x1">The first argument</param>
    /// <param name="x2">The second argument</param>
    /// <param name="x3">The third argument</param>
    /// <param name="x4">The fourth argument</param>
    internal delegate void Act<A1, A2, A3, A4>(A1 x1, A2 x2, A3 x3, A4 x4);
}
