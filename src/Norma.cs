/*
 * Holds a colour number and a number, marked Serializable for field serialization.
 */
using System;

[Serializable]
public class Norma
{
    public int colorNo;
    public int number;

    public Norma (int clr, int num)
    {
        colorNo = clr;
        number = num;
    }
}
