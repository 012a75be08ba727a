INSERT INTO qp_username (username, realname) VALUES ('zhangsan', '张三');
