/// Callback delegate.
public delegate void Callback();

/// Callback delegate with one parameter.
public delegate void Callback<Type1>(ref Type1 Argument1);

/// Callback delegate with two parameters.
public delegate void Callback<Type1, Type2>(ref Type1 Argument1,
                                            ref Type2 Argument2);

/// Callback delegate with three parameters.
public delegate void Callback<Type1, Type2, Type3>(ref Type1 Argument1,
                                                    ref Type2 Argument2,
                                                    ref Type3 Argument3);

/// Callback delegate with four parameters.
public delegate void Callback<Type1, Type2, Type3, Type4>(
  ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3,
  ref Type4 Argument4);

/// Callback delegate with five parameters.
public delegate void Callback<Type1, Type2, Type3, Type4, Type5>(
  ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3,
  ref Type4 Argument4, ref Type5 Argument5);

/// Callback delegate with six parameters.
public delegate void Callback<Type1, Type2, Type3, Type4, Type5, Type6>(
  ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3,
  ref Type4 Argument4, ref Type5 Argument5, ref Type6 Argument6);
