/*
 * Two-argument delegate of the game's own, used as global::Action<T1, T2> beside System's.
 */

public delegate void Action<T1, T2>(T1 arg1, T2 arg2);
