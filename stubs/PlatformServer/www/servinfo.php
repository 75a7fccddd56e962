[
	{
		"name": "Test server 1",
		"res_url": "http://127.0.0.1:{port}/",
		"res_ip": "127.0.0.1",
		"config_str": "sgp-langs:en,cn\neu-langs:en\ncn-langs:cn\noldest_version:1.0.0\ndefault_version:1.0.0\ndll_version:1",
		"hide_error": 0,
		"is_shenhe": 0
	},
	{
		"name": "Test server 2",
		"res_url": "http://127.0.0.1:{port}/",
		"res_ip": "127.0.0.1",
		"config_str": "",
		"hide_error": 0,
		"is_shenhe": 0
	}
]
