/*
 * Computes a^exponentA · b^exponentB over one shared modulus in a single left-to-right
 * square-and-multiply pass, so both powers share the squarings. MultiExponentiate rejects
 * differing moduli and then calls SumEm.
 */
using System;

using Ixledor.Library;

sealed class ModularExponentiation
{
    private static ModularValue SumEm(ModularValue a, ExponentValue exponentA, ModularValue b, ExponentValue exponentB)
    {
        int bitLength = Math.Max(exponentA.BitLength(), exponentB.BitLength());
        // a·b is computed once so that a bit set in both exponents costs one multiplication. For
        // exponents 2 (10) and 3 (11), the top bit gives ab, then squaring and multiplying by b
        // gives a²b³.
        ModularValue ab = a.Multiply(b);
        ModularValue sum = a.GetModulus().One();

        for (int i = bitLength - 1; (i >= 0); i--)
        {
            sum = sum.Square();
            if (exponentA.TestBit(i))
            {
                if (exponentB.TestBit(i))
                {
                    sum = sum.Multiply(ab);
                }
                else
                {
                    sum = sum.Multiply(a);
                }
            }
            else
            {
                if (exponentB.TestBit(i))
                {
                    sum = sum.Multiply(b);
                }
            }
        }
        return sum;
    }

    public static ModularValue MultiExponentiate(ModularValue a, ExponentValue exponentA, ModularValue b, ExponentValue exponentB)
    {
        if (!a.GetModulus().Equals(b.GetModulus()))
        {
            throw new ArgumentException("Zero of input vectors are not the same!");
        }
        return SumEm(a, exponentA, b, exponentB);
    }
}
