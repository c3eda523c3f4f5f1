/*
 * Serializable pair of fade-in and fade-out flags, both off by default.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FadeSetting        //FadeIn FadeOut할지말지 설정
{
    public bool _fadeIn = false;
    public bool _fadeOut = false;
}
