/*
 * Produces N values spaced evenly on a logarithmic scale from A to B, both ends included. Returns
 * an empty list after printing a console message when A or B is not positive or N is below 2.
 */
using System;
using System.Collections.Generic;

namespace SlurryImpedMeasApp
{
    internal class CMathFunc
    {
        public static List<double> LogInterpolation(double A, double B,  int N)
        {
            List<double> lst = new List<double>();
            if (A <= 0 || B <= 0 || N < 2)
            {
                Console.WriteLine("エラー: A、Bは正の値で、Nは2以上である必要があります。");
                return lst;
            }

            for (int i = 0; i < N; i++)
            {
                double weight = (double)i / (N - 1);
                // For example, A=1, B=100 and N=3 give weights 0, 0.5 and 1, and the values 1, 10
                // and 100.
                double interpolatedValue = Math.Exp((1 - weight) * Math.Log(A) + weight * Math.Log(B));
                lst.Add(interpolatedValue);

            }
            return lst;
        }
    }
}
