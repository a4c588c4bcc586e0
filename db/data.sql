-- A small data set for the tests and the README's example; loading it again starts afresh.
-- Province 13 with the cities 1301 and 1302 and its own units 130000000 (level 3), the
-- municipality 11; school 1301020001 has a merged school, school 1101050001 has no report data.
DELETE FROM regioninfo; DELETE FROM regionfeitongji; DELETE FROM schoolinfo;
DELETE FROM regionclassificationinfo; DELETE FROM schoolclassificationinfo;
DELETE FROM j1; DELETE FROM transregionalschool; DELETE FROM zc1; DELETE FROM j3; DELETE FROM j4;
DELETE FROM j5; DELETE FROM fxblastyear; DELETE FROM fxbvalidtip; DELETE FROM fxbvalidtiporiginal;
DELETE FROM fxbg; DELETE FROM jblrzt;
INSERT INTO regioninfo (DQDM, DQMC, levelNum, Ver) VALUES
('13', '河北省', 0, 3), ('1301', '石家庄市', 1, 3), ('130102', '长安区', 2, 3), ('1302', '唐山市', 1, 3),
('130203', '路北区', 2, 3), ('130000000', '省直属', 3, 3), ('11', '北京市', 0, 3), ('1101', '市辖区', 1, 3),
('110105', '朝阳区', 2, 3);
INSERT INTO regionfeitongji (DQDM, DQMC, levelNum, Ver) VALUES ('130199', '高新区', 2, 3);
INSERT INTO schoolinfo (XXDM, XXMC, DQDM, XXLBDM, ZXXLB, ZXXDM, Ver) VALUES
('1301020001', '长安一中', '130102', '311', 1, NULL, 5), ('1301020002', '长安二中', '130203', '311', 0, '1301020001', 5),
('1302030001', '路北小学', '130203', '211', 0, NULL, 5), ('1101050001', '朝阳中学', '110105', '311', 0, NULL, 5);
INSERT INTO regionclassificationinfo VALUES ('1301', '1', '城区');
INSERT INTO schoolclassificationinfo VALUES ('1301020001', '1', '城区');
INSERT INTO j1 (dqdm, dwdm, c1, c2) VALUES ('130102', '1301020001', 10, 'a'), ('130203', '1301020002', NULL, 'b'),
('130203', '1302030001', 30, 'c');
INSERT INTO transregionalschool (dqdm, dwdm, xxdm, c1) VALUES ('130102', '1301020001', '1301020009', 1),
('130102', '1301020001', '', 2);
INSERT INTO zc1 (dqdm, dwdm, c1) VALUES ('130102', '1301020001', 100.5), ('130203', '1302030001', 200);
INSERT INTO j3 (dqdm, dwdm, c1) VALUES ('13', '13', 1), ('1301', '1301', 2), ('1302', '1302', 3);
INSERT INTO j4 (dqdm, dwdm, c1) VALUES ('13', '13', 4), ('1301', '1301', 5);
INSERT INTO j5 (dqdm, dwdm, c1) VALUES ('13', '13', 6), ('1301', '1301', 7), ('130000000', '130000000', 8);
INSERT INTO fxblastyear (dqdm, dwdm, c1) VALUES ('13', '13', 9), ('1301', '1301', 10);
INSERT INTO fxbvalidtip (dqdm, dwdm, tip) VALUES ('1301', '1301', 'tip 1301'), ('130102', '130102', 'tip 130102'),
('1302', '1302', 'tip 1302');
INSERT INTO fxbg (DQDM, FileName, FileFormat, FileSize, InputTime, FileContent) VALUES
('1301', 'report.doc', '.doc', 6, '2020-09-01', 'report');
INSERT INTO jblrzt (dwdm, dqdm, zdyzt) VALUES ('1301020001', '130102', 0), ('1301020002', '130203', 1),
('1302030001', '130203', 0);
