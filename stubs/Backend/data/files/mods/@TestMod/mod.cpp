class CfgPatches { class TestMod {}; };
