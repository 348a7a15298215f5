/*
 * Serializable translation key whose str reads TextManager.translate on every access, so it
 * follows the current language.
 */
using UnityEngine;
using System;

[Serializable]
public class TranslatedString {
			public string key ;
			public string str { get { 
										return TextManager.translate [key];
								}
			}
	}
